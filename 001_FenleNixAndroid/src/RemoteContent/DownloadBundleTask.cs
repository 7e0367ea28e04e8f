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
            // No MessageQueue posting here, unlike the texture task; the load starts on the
            // listener's calling thread.
            WwwAsyncLoader.LoadFile(path, this);
        }
    }
}
