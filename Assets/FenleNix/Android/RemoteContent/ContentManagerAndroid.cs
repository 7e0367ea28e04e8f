/*
 * Keeps the Android list of remote content wrappers in step with the native content manager. The
 * constructor loads the current native list synchronously. RequestContentList asks the native side
 * to refresh, and ListDownloadListenerProxy calls OnContentListUpdated before it completes the
 * task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleNix.RemoteContent;
using UnityEngine;

namespace FenleNix.Android.RemoteContent
{
    class ContentManagerAndroid : IContentManager
    {
        readonly AndroidJavaObject _manager;
        List<ContentAndroid> _contentList;

        public ContentManagerAndroid(AndroidJavaObject manager)
        {
            _manager = manager;
            _contentList = GetContentListInternal().ToList();
        }

        public ITask<IEnumerable<IContent>> RequestContentList()
        {
            var task = new RequestContentListTask();
            task.Action = (() =>
                SdkAndroid.RunOnUiThread(() => _manager.Call("refreshContentList", new ListDownloadListenerProxy(task))));
            task.Start();
            return task;
        }

        public IEnumerable<IContent> GetContentList()
        {
            return _contentList.Cast<IContent>();
        }

        public IContent GetContentById(String id)
        {
            // Returns null when no wrapper has that identifier; with duplicates, the first in list
            // order wins.
            return _contentList.FirstOrDefault((ContentAndroid c) => c.Identifier == id);
        }

        public void ClearCache() 
        {
            // The local list stays empty until the next OnContentListUpdated or until a new
            // manager is built.
            _contentList.Clear ();
            _manager.Call("clearCache");        
        }

        public void OnContentListUpdated()
        {
            // Merges by Identifier so that wrappers callers already hold stay valid. For example,
            // old [A, B] and native [B, C] give [B, C]: B is the old wrapper with its Java object
            // replaced, C is new, and A is dropped.
            IEnumerable<ContentAndroid> contentList = GetContentListInternal();
            List<ContentAndroid> result = new List<ContentAndroid>();
            foreach (ContentAndroid content in contentList)
            {
                ContentAndroid existingContent =
                    _contentList.FirstOrDefault((ContentAndroid c) => c.Identifier == content.Identifier);
                if (existingContent != null)
                    existingContent.AndroidJavaObject = content.AndroidJavaObject;
                else
                    existingContent = content;
                result.Add(existingContent);
            }
            _contentList = result;
        }

        public static ContentAndroid ContentFromJavaObject(AndroidJavaObject obj)
        {
            return new ContentAndroid(obj);
        }

        IEnumerable<ContentAndroid> GetContentListInternal()
        {
            AndroidJavaObject contentListAndroid = _manager.Call<AndroidJavaObject>("getContentList");
            return AndroidHelper.ConvertArray<ContentAndroid>(contentListAndroid, ContentFromJavaObject);
        }
    }
}
