/*
 * Wraps one native remote-content item. Setting AndroidJavaObject caches the title as Identifier
 * and converts the native type, while Updated, Size and LatestInCache query the native object on
 * every read. Each DownloadAs method creates a typed download task and gives it a native download
 * call on the UI thread; DownloadFinishedListenerProxy then feeds progress and completion back
 * into that task. The ReadFromCache methods use the native cached file path. Textures and bundles
 * load through WwwAsyncLoader, while binary and text readers are opened at once.
 */
using System;
using System.IO;
using FenleNix.RemoteContent;
using UnityEngine;
using FenleNix.Impl;

namespace FenleNix.Android.RemoteContent
{
    class ContentAndroid : IContent
    {
        AndroidJavaObject _content;
        public ContentAndroid(AndroidJavaObject obj)
        {
            AndroidJavaObject = obj;
        }

        public AndroidJavaObject AndroidJavaObject
        {
            set
            {
                // Assigning a new native object also refreshes Identifier and Type;
                // ContentManagerAndroid relies on this to update existing wrappers in place.
                _content = value;
                Identifier = _content.Call<String>("getTitle");
                Type = AndroidHelper.FromAndroidEnum<ContentType>(_content.Call<AndroidJavaObject>("getType"));
            }
            get { return _content; }
        }

        public String Identifier { get; private set; }
        public ContentType Type { get; private set; }
        public DateTime Updated { get { return AndroidHelper.ConvertDateTime(_content.Call<AndroidJavaObject>("getUpdated")); } }
        public long Size { get { return _content.Call<long>("getSize"); } }
        public bool LatestInCache { get { return _content.Call<bool>("latestInCache"); } }

        public void DownloadAsTexture(IDownloadFinishedListener listener)
        {
            // This overload passes the caller's listener straight to the proxy, so no task is
            // created and callbacks arrive however the proxy delivers them.
            SdkAndroid.RunOnUiThread(() => _content.Call("download", new DownloadFinishedListenerProxy(listener)));
        }

        public IProgressTask<Texture2D> DownloadAsTexture()
        {
            DownloadTextureTask task = new DownloadTextureTask();
            // The proxy is built around this task, so native progress and completion reach it
            // through the DownloadContentTask callbacks.
            task.Action = (() => SdkAndroid.RunOnUiThread(() => _content.Call("download",
                                                                    new DownloadFinishedListenerProxy(task))));
            task.Start();
            return task;
        }

        public IProgressTask<BinaryReader> DownloadAsBinary()
        {
            DownloadBinaryTask task = new DownloadBinaryTask();
            task.Action = (() => SdkAndroid.RunOnUiThread(() => _content.Call("download",
                                                                    new DownloadFinishedListenerProxy(task))));
            task.Start();
            return task;
        }

        public IProgressTask<StreamReader> DownloadAsText()
        {
            DownloadTextTask task = new DownloadTextTask();
            task.Action = (() => SdkAndroid.RunOnUiThread(() => _content.Call("download",
                                                                    new DownloadFinishedListenerProxy(task))));
            task.Start();
            return task;
        }

        public IProgressTask<AssetBundle> DownloadAsBundle()
        {
            DownloadBundleTask task = new DownloadBundleTask();
            task.Action = (() => SdkAndroid.RunOnUiThread(() => _content.Call("download",
                                                                    new DownloadFinishedListenerProxy(task))));
            task.Start();
            return task;
        }

        public ITask<Texture2D> ReadTextureFromCache()
        {
            var task = new BasicTask<Texture2D>();
            string filePath = _content.Call<String>("getCachedFilePath");
            // The native path is made absolute with Path.GetFullPath before the loader opens it.
            task.Action = (() => WwwAsyncLoader.LoadFile(Path.GetFullPath(filePath), task));
            task.Start();
            return task;
        }

        public ITask<BinaryReader> ReadBinaryFromCache()
        {
            BasicTask<BinaryReader> task = new BasicTask<BinaryReader>();
            String filePath = _content.Call<String>("getCachedFilePath");
            // A missing file fails the task at once with a fixed message; the task is finished
            // synchronously and never started.
            if (!File.Exists(filePath))
            {
                task.Finish(false, "File not found");
            }
            else
            {
                // Only FileNotFoundException is caught, which covers a file removed between the
                // check and the open; other IO errors propagate to the caller.
                try
                {
                    // Nothing here disposes the reader or its stream; ownership passes to whoever
                    // takes the task result.
                    BinaryReader reader = new BinaryReader(new FileStream(filePath, FileMode.Open));
                    task.FinishSuccessfully(reader);
                }
                catch (FileNotFoundException e)
                {
                    Log.E("Can't load file " + filePath, e);
                    task.Finish(false, e.Message);
                }
            }

            return task;
        }

        public ITask<StreamReader> ReadTextFromCache()
        {
            BasicTask<StreamReader> task = new BasicTask<StreamReader>();
            String filePath = _content.Call<String>("getCachedFilePath");
            if (!File.Exists(filePath))
            {
                task.Finish(false, "File not found");
            }
            else
            {
                // Same flow as ReadBinaryFromCache with a StreamReader: only FileNotFoundException
                // becomes a failed task, and the caller owns the reader.
                try
                {
                    StreamReader reader = new StreamReader(new FileStream(filePath, FileMode.Open));
                    task.FinishSuccessfully(reader);
                }
                catch (FileNotFoundException e)
                {
                    Log.E("Can't load file " + filePath, e);
                    task.Finish(false, e.Message);
                }
            }

            return task;
        }

        public ITask<AssetBundle> ReadBundleFromCache()
        {
            var task = new BasicTask<AssetBundle>();
            string filePath = _content.Call<String>("getCachedFilePath");
            // Loaded like the texture, with the full path, and WwwAsyncLoader completes the task.
            task.Action = (() => WwwAsyncLoader.LoadFile(Path.GetFullPath(filePath), task));
            task.Start();
            return task;
        }
    }
}
