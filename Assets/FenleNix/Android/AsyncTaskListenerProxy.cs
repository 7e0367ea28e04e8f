/*
 * Bridges the native task-listener interface to an IAsyncTaskListener. Invoke maps the success and
 * failure callbacks by method name, queues the matching listener call on MessageQueue, and then
 * releases the Java arguments.
 */
using System;
using UnityEngine;

namespace FenleNix.Android
{
    /**
     * Proxy class which defines for Android what happens then 
     * methods of AsyncTaskListener.cs get called
     */
    class AsyncTaskListenerProxy : AndroidJavaProxy
    {
        readonly IAsyncTaskListener _listener;

        public AsyncTaskListenerProxy(IAsyncTaskListener listener) : base ("com.valrevik.common.AsyncTaskListener")
        {
            _listener = listener;
        }

        public override AndroidJavaObject Invoke(String methodName, AndroidJavaObject[] javaArgs)
        {
            if(methodName == "onTaskSucceeded")
                MessageQueue.Instance.PostAction(() => _listener.OnTaskSucceeded());
            else if(methodName == "onTaskFailed")
            {
                // The message is read into a C# string now because javaArgs are disposed below,
                // before the queued action runs.
                String message = javaArgs[0].Call<String>("toString");
                MessageQueue.Instance.PostAction(() => _listener.OnTaskFailed(message));
            }
            foreach (AndroidJavaObject arg in javaArgs)
            {
                arg.Dispose();
            }
            return null;
        }
    }
}
