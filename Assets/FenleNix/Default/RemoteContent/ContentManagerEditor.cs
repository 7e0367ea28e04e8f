/*
 * Editor-side content manager that keeps the content list in memory. On construction it seeds the
 * list from the last good server response saved in the temp folder. RequestContentList fetches the
 * list on a thread-pool thread, parses it, saves the raw response and replaces the in-memory list.
 * Parsing is all or nothing: one bad entry discards the whole list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using FenleNix.RemoteContent;

namespace FenleNix.Default.RemoteContent {
	internal class ContentManagerEditor : IContentManager {
        private List<IContent> _contentList = new List<IContent>();

        public ContentManagerEditor() {
            EnsureCacheDirExist();
            // If the saved response does not parse, _contentList becomes null. GetContentList
            // returns that null unchanged, while GetContentById guards against it.
            LoadCachedContentList();
        }

    	/// <summary>
    	/// Gets content list from remote server
    	/// </summary>
    	public ITask<IEnumerable<IContent>> RequestContentList() {
    		var task = new BasicTask<IEnumerable<IContent>>();
            // The task's action only queues the work; the task is finished later from the worker
            // thread.
            task.Action = () => ThreadPool.QueueUserWorkItem(RequestContentListSync, task);
            task.Start();
            return task;
    	}

        /// <summary>
        /// Gets content list from current cache
        /// </summary>
        public IEnumerable<IContent> GetContentList()
        {
            // This is the live list, not a copy, and it is replaced wholesale after each
            // successful request.
            return _contentList;
        }

        /// <summary>
        /// Gets the content by identifier.
        /// </summary>
        /// <returns>The content by identifier.</returns>
        /// <param name="id">Identifier.</param>
        public IContent GetContentById(string id)
        {
			if(_contentList == null)return null;
            // Returns the first exact identifier match, or null if there is none.
            return _contentList.Find(c => c.Identifier == id);
        }

        /// <summary>
        /// Clears the cache: deletes all files and clears content list
        /// </summary>
        public void ClearCache()
        {
            if (_contentList != null)
                _contentList.Clear();
            // The folder is deleted recursively and recreated empty. The saved "content_list" file
            // lies outside it and survives, so the next construction reloads the list.
            if (Directory.Exists(Content.CacheDir))
            {
                Directory.Delete(Content.CacheDir, true);
                Directory.CreateDirectory(Content.CacheDir);
            }
        }

        /// <summary>
        /// Requests the content list (to be called in ThreadPool only)
        /// </summary>
		private void RequestContentListSync(object state) 
		{
			var task = (BasicTask<IEnumerable<IContent>>) state;
			try {
				var responce = HttpRequestHelper.HttpGet(Config.RemoteContentUrl);
				// if request error throws exception
	           	var contentList = ParseResponce(responce);
	            // A null here means either the JSON was unreadable or one entry failed.
	            if (contentList == null) {
					task.Finish(false, "Can't parse content list");
	               return;
	            }
	            // Only a response that parses is saved, for the next start-up to load.
	            SaveCachedContentList(responce);
	            // The whole reference is swapped, so code still holding the old list keeps it.
	            _contentList = contentList;
				// The task is finished directly on the worker thread, not posted through
				// MessageQueue.
				task.FinishSuccessfully(_contentList);
			} catch (Exception ex) {
				Log.E("Can't get content list from server", ex);
				task.Finish(false, ex.Message);
			}
		}

        private void SaveCachedContentList(string responce) 
		{
            // Each successful response overwrites the previous saved one.
            File.WriteAllText(Path.Combine(Path.GetTempPath(), "content_list"), responce);
        }

        private void LoadCachedContentList() 
		{
            var path = Path.Combine(Path.GetTempPath(), "content_list");
            if (!File.Exists(path))
                return;

            var responce = File.ReadAllText(path);
            _contentList = ParseResponce(responce);
        }

        private List<IContent> ParseResponce(string responce)
        {
            Log.D("Responce: " + responce);
            List<object> responceJson;

            try {
                // A response that is not a JSON array fails the cast and is reported as a parse
                // error.
                responceJson = (List<object>) fastJSON.JSON.Instance.Parse(responce);
            }
            catch (Exception) {
                Log.E("Error parsing responce");
                return null;
            }

            var list = new List<IContent>();
            foreach (var entry in responceJson) {
                // This cast is outside the try, so a non-object entry throws to the caller instead
                // of returning null.
                var json = (IDictionary<string, object>) entry;
                try {
                    var content = Content.FromJson(json);
                    list.Add(content);
                }
                catch (Exception ex) {
                    Log.E(ex.ToString());
                    // One failing entry discards every entry already parsed.
                    return null;
                }
            }

            return list;
        }

        private void EnsureCacheDirExist() 
		{
            if (!Directory.Exists(Content.CacheDir))
                Directory.CreateDirectory(Content.CacheDir);
        }
	}
}
