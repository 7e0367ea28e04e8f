using System;
using System.IO;
using FenleNix.Impl;
using UnityEngine;

namespace FenleNix.Android.RemoteContent
{
    /**
     * Task containing methods defining what happens when
     * android returns downloaded texture content
     */
    class DownloadTextureTask : DownloadContentTask<Texture2D>
    {
        public override void OnDownloadSucceeded(String path)
        {
            // The load is posted to MessageQueue so WwwAsyncLoader starts from the queue's thread.
            MessageQueue.Instance.PostAction(() => WwwAsyncLoader.LoadFile(Path.GetFullPath(path), this));
        }
    }
}
