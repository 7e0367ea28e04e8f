// Stands in for the SDK's Java push agent (com.valrevik.push): registration and channels with the SDK's backend.
using UnityEngine;

namespace Stubs.JavaSdk
{
    public sealed class PushAgent
    {
        /// <summary>Test hook: the push message (JSON object text) the app was launched with; null when not started by a push.</summary>
        public static volatile string LaunchPayload;

        /// <summary>Succeeds when the SDK's backend answers, else onTaskFailed(message).</summary>
        public void init(string senderId, AndroidJavaProxy listener)
        {
            Java.Background(() =>
            {
                if (BackendAnswers()) listener.JavaCall("onTaskSucceeded");
                else listener.JavaCall("onTaskFailed", "SDK server not reachable");
            });
        }

        public void subscribe(string channel, AndroidJavaProxy listener) { Operate(channel, listener); }
        public void unsubscribe(string channel, AndroidJavaProxy listener) { Operate(channel, listener); }

        public string getPushNotificationMessage() { return LaunchPayload; }
        public bool wasStartedByPush() { return LaunchPayload != null; }

        void Operate(string channel, AndroidJavaProxy listener)
        {
            Java.Background(() =>
            {
                if (!BackendAnswers())
                {
                    listener.JavaCall("onOperationFailed", channel, "SDK server not reachable");
                    return;
                }
                listener.JavaCall("onOperationSucceeded", channel);
            });
        }

        static bool BackendAnswers() { return Java.Answers(SdkMain.ApiUrl("products")); }
    }
}
