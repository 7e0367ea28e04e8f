/*
 * Provides four concrete download tasks, one for each result type. The texture and bundle tasks
 * pass the absolute file path to WwwAsyncLoader through MessageQueue, and the loader finishes the
 * task. The binary and text tasks open the file on the pool thread and post the outcome.
 */
using System;
using System.IO;
using UnityEngine;
using FenleNix.Impl;

namespace FenleNix.Default.RemoteContent {
	internal class DownloadTextureTask : DownloadResourceTask<Texture2D> {
		public DownloadTextureTask(Content content, DateTime serverTimeStamp) : base(content, serverTimeStamp) {}

		protected override void ConvertFileToResource() {
			// The loader is called from the queued action rather than on the pool thread.
			MessageQueue.Instance.PostAction(() => WwwAsyncLoader.LoadFile(Path.GetFullPath(_content.FilePath), this));
		}
	}

	internal class DownloadBinaryTask : DownloadResourceTask<BinaryReader> {
		public DownloadBinaryTask(Content content, DateTime serverTimeStamp) : base(content, serverTimeStamp) {}

		protected override void ConvertFileToResource() {
			BinaryReader reader;
			try {
				// The caller owns the reader and must dispose it. If the open fails, the file
				// remains in the cache.
				reader = new BinaryReader(new FileStream(_content.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read));
			}
			catch (Exception ex) {
				MessageQueue.Instance.PostAction(() => Finish(false, "Can't load file: " + ex));
				return;
			}
			// The open reader is captured and handed over when the queued action runs.
			MessageQueue.Instance.PostAction(() => FinishSuccessfully(reader));
		}
	}

	internal class DownloadTextTask : DownloadResourceTask<StreamReader>
	{
		public DownloadTextTask(Content content, DateTime serverTimeStamp) : base(content, serverTimeStamp) { }

		protected override void ConvertFileToResource()
		{
			StreamReader reader;
			try {
				reader = new StreamReader(new FileStream(_content.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read));
			}
			catch (Exception ex) {
				// Unlike ReadTextFromCache, the message holds the full exception text rather than
				// only its Message.
				MessageQueue.Instance.PostAction(() => Finish(false, "Can't load file: " + ex));
				return;
			}
			MessageQueue.Instance.PostAction(() => FinishSuccessfully(reader));
		}
	}

	internal class DownloadBundleTask : DownloadResourceTask<AssetBundle> {
		public DownloadBundleTask(Content content, DateTime serverTimeStamp) : base(content, serverTimeStamp) { }

		protected override void ConvertFileToResource() {
			MessageQueue.Instance.PostAction(
				() => WwwAsyncLoader.LoadFile(Path.GetFullPath(_content.FilePath), this)
			);
		}
	}
}
