/*
 * Routes the native file-download callbacks to an IDownloadFinishedListener by method name,
 * converting the Java arguments to a path, a progress value or a message. The listener is called
 * directly; the download tasks in this namespace queue their own completion on MessageQueue.
 */
using System;
using FenleNix.RemoteContent;
using UnityEngine;

namespace FenleNix.Android.RemoteContent
{
    /**
     * Proxy class which defines for Android what happens then 
     * methods of DownloadFinishedListener.cs get called
     */
    public class DownloadFinishedListenerProxy : AndroidJavaProxy
    {
        readonly IDownloadFinishedListener _listener;

        public DownloadFinishedListenerProxy(IDownloadFinishedListener listener) : base("com.valrevik.rcontent.FileDownloadFinishedListener")
        {
            _listener = listener;
        }

        public override AndroidJavaObject Invoke(String methodName, AndroidJavaObject[] javaArgs)
        {
            if(methodName == "onDownloadSucceeded")
            {
                // Every callback reads its value from the second argument; here it is a Java file
                // reduced to its absolute path.
                String filePath = javaArgs[1].Call<String>("getAbsolutePath");
                _listener.OnDownloadSucceeded(filePath);
            }
            else if(methodName == "onDownloadProgress")
            {
                Single progress = javaArgs[1].Call<Single>("floatValue");
                _listener.OnDownloadProgress(progress);
            }
            else if(methodName == "onDownloadFailed")
            {
                String message = javaArgs[1].Call<String>("toString");
                _listener.OnDownloadFailed(message);
            }
            else
            {
                Log.E("Unknown method called:" + methodName);
            }
            return null;
        }
    }
}
