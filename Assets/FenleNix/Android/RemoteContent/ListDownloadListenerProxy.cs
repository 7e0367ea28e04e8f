/*
 * Routes the native content-list callbacks to an IContentListDownloadListener by method name and
 * logs unknown names. The cast on success requires the SDK's content manager to be
 * ContentManagerAndroid, which SdkAndroid always creates.
 */
using System;
using UnityEngine;
using System.Linq;
using FenleNix.RemoteContent;

namespace FenleNix.Android.RemoteContent
{
    /**
     * Proxy class which defines for Android what happens then 
     * methods of ContentListDownloadListener.cs get called
     */
    public class ListDownloadListenerProxy : AndroidJavaProxy
    {
        readonly IContentListDownloadListener _listener;

        public ListDownloadListenerProxy(IContentListDownloadListener listener) : base("com.valrevik.rcontent.ListDownloadFinishedListener")
        {
            _listener = listener;
        }

        public override AndroidJavaObject Invoke(String methodName, AndroidJavaObject[] javaArgs)
        {
            if(methodName == "onDownloadSucceeded")
            {
                ((ContentManagerAndroid)SdkAndroid.GetContentManager()).OnContentListUpdated();
                // OnContentListUpdated ran first, so this array is the merged list and
                // GetContentList now returns the same contents.
                _listener.OnDownloadSucceeded(SdkAndroid.GetContentManager().GetContentList().ToArray());
            }
            else if(methodName == "onDownloadFailed")
            {
                // Failures carry their message in the first argument.
                _listener.OnDownloadFailed(javaArgs[0].Call<String>("toString"));
            }
            else
            {
                Log.E("Unknown method called:" + methodName);
            }
            return null;
        }
    }
}
