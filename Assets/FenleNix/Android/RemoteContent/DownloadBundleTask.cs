using System;
using FenleNix.Impl;
using UnityEngine;

namespace FenleNix.Android.RemoteContent
{
    /**
     * Task containing methods defining what happens when
     * android returns downloaded asset bundle content
     */
    class DownloadBundleTask : DownloadContentTask<AssetBundle>
    {
        public override void OnDownloadSucceeded(String path)
        {
            // The load is posted to MessageQueue so WwwAsyncLoader starts from the queue's thread.
            MessageQueue.Instance.PostAction(() => WwwAsyncLoader.LoadFile(path, this));
        }
    }
}
