/*
 * Base for tasks that make sure a content file is in the cache and then turn it into a result of
 * type T. Starting the task queues DownloadAsync on the thread pool. That method downloads only
 * when the cached copy is not current, stamps the file with the server time, and then calls
 * ConvertFileToResource, which must finish the task. Failures and progress callbacks are posted
 * through MessageQueue.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using FenleNix.Impl;

namespace FenleNix.Default.RemoteContent {
	internal abstract class DownloadResourceTask<T> : BasicTask<T>, IProgressTask<T> where T : class {
		protected Content _content;
		private DateTime _serverTimeStamp;

		protected DownloadResourceTask(Content content, DateTime serverTimeStamp) {
			_content = content;
			_serverTimeStamp = serverTimeStamp;
			Action = () => ThreadPool.QueueUserWorkItem(DownloadAsync);
			
		}

		protected abstract void ConvertFileToResource();

		public float Progress { get; private set; }

		/// <summary>
		/// Sets the progress changed callback.
		/// </summary>
		/// <param name="callback">Callback, called on the main thread.</param>
		public IProgressTask<T> NotifyProgressChanged(Action<IProgressTask<T>> callback) {
			_progressChangedEvent += callback;
			return this;
		}

		private event Action<IProgressTask<T>> _progressChangedEvent;
		#region Download

		private void DownloadAsync(object state)
		{
			if (!_content.LatestInCache) {
				try {
					var status = HttpRequestHelper.SaveResponseToFile(_content.Url, _content.FilePath);
					// http://en.wikipedia.org/wiki/List_of_HTTP_status_codes
					if (status.Code != HttpStatusCode.OK) {
						MessageQueue.Instance.PostAction(
							() => Finish(false, "Error downloading file from server. Server response: " + status));
						return;
					}
					// Progress jumps from 0 to 1 only; no partial progress is reported.
					Progress = 1f;
					MessageQueue.Instance.PostAction(FireProgressChanged);
					// The stamp is set after the save, so LatestInCache becomes true only for a
					// complete file. If stamping throws, the task fails even though the file was
					// saved.
					File.SetLastWriteTimeUtc(_content.FilePath, _serverTimeStamp);
				} catch (Exception ex) {
					Log.E("Can't download content file: " + _content.Identifier, ex);
					MessageQueue.Instance.PostAction(() => Finish(false, ex.Message));
					return;
				}
			}
			// This runs on the pool thread, including when the cached file was already current and
			// no progress was fired.
			ConvertFileToResource();
		}

		private void FireProgressChanged() {
			// The delegate is copied so that a handler removed on another thread cannot make the
			// null check and the call disagree.
			var callback = _progressChangedEvent;
			if (callback != null) callback(this);
		}

		#endregion
	}
}
