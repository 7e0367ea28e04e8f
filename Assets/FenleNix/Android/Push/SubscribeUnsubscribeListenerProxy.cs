/*
 * Bridges the native subscribe/unsubscribe listener to an IAsyncTaskListener. It queues the
 * success or failure call on MessageQueue and logs any other method name as an error.
 */
using System;
using UnityEngine;

namespace FenleNix.Android.Push
{
    /**
     * Proxy class which defines for Android what happens then 
     * methods of SubscribeUnsubscribeListener.cs get called
     */
    class SubscribeUnsubscribeListenerProxy : AndroidJavaProxy
    {
        readonly IAsyncTaskListener _listener;

        public SubscribeUnsubscribeListenerProxy(IAsyncTaskListener listener) : base ("com.valrevik.push.SubscribeUnsubscribeListener")
        {
            _listener = listener;
        }

        public override AndroidJavaObject Invoke(String methodName, AndroidJavaObject[] javaArgs)
        {
            Log.D ("Invoke: " + methodName);
            if(methodName == "onOperationSucceeded")
                MessageQueue.Instance.PostAction(() => _listener.OnTaskSucceeded());
            else if(methodName == "onOperationFailed")
            {
                // Here the failure message is the second argument, unlike the task-listener proxy,
                // which reads the first; these arguments are not disposed.
                String message = javaArgs[1].Call<String>("toString");
                MessageQueue.Instance.PostAction(() => _listener.OnTaskFailed(message));
            }
            else
            {
                Log.E("Unknown method called: " + methodName);
            }
            return null;
        }
    }
}
