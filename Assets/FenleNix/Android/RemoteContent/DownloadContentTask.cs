using System;
using FenleNix.Impl;
using FenleNix.RemoteContent;
using UnityEngine;

namespace FenleNix.Android.RemoteContent
{
    /**
     * Abstract class containing fields and abstract methods defining
     * what happens when android returns downloaded content
     */
    abstract class DownloadContentTask<T> : BasicTask<T>, IProgressTask<T>, IDownloadFinishedListener where T : class
    {
        /// <summary>
        /// Progress holds the last value reported by the native side; subscribers are notified on
        /// the main thread.
        /// </summary>
        public Single Progress { get; private set; }

        /// <summary>
        /// Callbacks accumulate; returning this lets calls be chained.
        /// </summary>
        public IProgressTask<T> NotifyProgressChanged(Action<IProgressTask<T>> callback)
        {
            _progressChangedEvent += callback;
            return this;
        }

        public void OnDownloadProgress(Single progress)
        {
            Progress = progress;
            MessageQueue.Instance.PostAction(FireProgressChanged);
        }

        public void OnDownloadFailed(String errorMessage)
        {
            MessageQueue.Instance.PostAction(() => Finish(false, errorMessage));
        }

        public abstract void OnDownloadSucceeded(String path);

        void FireProgressChanged()
        {
            Action<IProgressTask<T>> ev = _progressChangedEvent;
            if (ev != null) ev(this);
        }

        event Action<IProgressTask<T>> _progressChangedEvent;
    }
}
