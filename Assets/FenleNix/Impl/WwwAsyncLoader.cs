using System;
using System.IO;
using UnityEngine;

namespace FenleNix.Impl
{
	public class WwwAsyncLoader
	{
		private readonly WWW _www;
		private readonly Action<WWW> _resultHandler;

		public static void Load(string url, Action<WWW> handler)
		{
			new WwwAsyncLoader(url, handler);
		}

		public static void LoadFile(string filePath, BasicTask<Texture2D> task)
		{
			if (!File.Exists(filePath))
			{
				task.Finish(false, "File not found");
				return;
			}
			Load("file://" + filePath, task);
		}

		private static void Load(string url, BasicTask<Texture2D> task)
		{
			Load(url, www =>
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Log.E("Download from url failed: " + www.error);
					MessageQueue.Instance.PostAction(() => task.Finish(false, www.error));
					return;
				}

				MessageQueue.Instance.PostAction(() => task.FinishSuccessfully(www.texture));
			});
		}


		public static void LoadFile(string filePath, BasicTask<AssetBundle> task)
		{
			if (!File.Exists(filePath))
			{
				task.Finish(false, "File not found");
				return;
			}
			Load("file://" + filePath, task);
		}

		private static void Load(string url, BasicTask<AssetBundle> task)
		{
			Load(url, www =>
			{
				if (!string.IsNullOrEmpty(www.error))
				{
					Log.E("Download from url failed: " + www.error);
					MessageQueue.Instance.PostAction(() => task.Finish(false, www.error));
					return;
				}

				MessageQueue.Instance.PostAction(() => task.FinishSuccessfully(www.assetBundle));
			});
		}



		private WwwAsyncLoader(string url, Action<WWW> handler)
		{
			_resultHandler = handler;
			_www = new WWW(url);

			// MessageQueue.CreateMessageQueue must have run first, because Instance is set only
			// there.
			MessageQueue.Instance.ScheduleNextFrame(CheckContentLoaded);
		}


		private void CheckContentLoaded()
		{
			if (_www.isDone)
			{
				MessageQueue.Instance.PostAction(() =>
				{
					_resultHandler(_www);
					// Posted actions run in posting order, so what the handler posted reads _www first.
					MessageQueue.Instance.PostAction(_www.Dispose);
				});
			}
			else
			{
				MessageQueue.Instance.ScheduleNextFrame(CheckContentLoaded);
			}
		}
	}
}
