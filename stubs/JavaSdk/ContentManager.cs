// Stands in for the SDK's Java remote-content classes (com.valrevik.rcontent): the content manager and its content objects.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;

namespace Stubs.JavaSdk
{
    public enum ResourceType { Text, Image, Binary, Unknown }

    /// <summary>The list from {url}/api/apps/{appId}/remote_resources, kept with the downloaded files in a cache folder.</summary>
    public sealed class ContentManager
    {
        readonly string _dir = Path.Combine(Application.temporaryCachePath ?? Path.GetTempPath(), "com.valrevik.rcontent");
        volatile Content[] _list = new Content[0];

        string ListFile { get { return Path.Combine(_dir, "content_list.json"); } }

        public ContentManager()
        {
            Directory.CreateDirectory(_dir);
            try { if (File.Exists(ListFile)) _list = Parse(File.ReadAllText(ListFile)); }
            catch (Exception e) { Debug.LogWarning("Cached content list unreadable: " + e.Message); }
        }

        public Content[] getContentList() { return _list; }

        public void refreshContentList(AndroidJavaProxy listener)
        {
            Java.Background(() =>
            {
                string json;
                try
                {
                    json = Java.GetString(SdkMain.ApiUrl("remote_resources"));
                    _list = Parse(json);
                    File.WriteAllText(ListFile, json);
                }
                catch (Exception e)
                {
                    listener.JavaCall("onDownloadFailed", e.Message);
                    return;
                }
                listener.JavaCall("onDownloadSucceeded");
            });
        }

        /// <summary>Deletes the downloaded files; the list stays.</summary>
        public void clearCache()
        {
            foreach (var file in Directory.GetFiles(_dir).Where(f => f != ListFile)) File.Delete(file);
        }

        Content[] Parse(string json)
        {
            using (var doc = JsonDocument.Parse(json))
                return doc.RootElement.EnumerateArray().Select(e => new Content(_dir, e)).ToArray();
        }
    }

    public sealed class Content
    {
        readonly string _title, _url, _path;
        readonly ResourceType _type;
        readonly long _size;
        readonly DateTime _updated;

        internal Content(string dir, JsonElement json)
        {
            _title = json.GetProperty("title").GetString();
            var type = json.GetProperty("type").GetString();
            _type = type == "json" ? ResourceType.Text : type == "image" ? ResourceType.Image : type == "file" ? ResourceType.Binary : ResourceType.Unknown;
            _size = json.GetProperty("size").GetInt64();
            _updated = DateTime.Parse(json.GetProperty("updated_at").GetString(), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            _url = json.GetProperty("attachment").GetProperty("url").GetString();
            _path = Path.Combine(dir, Path.GetFileName(_title));
        }

        public string getTitle() { return _title; }
        public ResourceType getType() { return _type; }
        public JavaDate getUpdated() { return new JavaDate(_updated); }
        public long getSize() { return _size; }
        public bool latestInCache() { return File.Exists(_path) && File.GetLastWriteTimeUtc(_path) >= _updated; }
        public string getCachedFilePath() { return _path; }

        /// <summary>Reports onDownloadProgress(this, Float) per chunk, then onDownloadSucceeded(this, File) or onDownloadFailed(this, message).</summary>
        public void download(AndroidJavaProxy listener)
        {
            Java.Background(() =>
            {
                try
                {
                    if (!latestInCache()) Fetch(listener);
                }
                catch (Exception e)
                {
                    listener.JavaCall("onDownloadFailed", this, e.Message);
                    return;
                }
                listener.JavaCall("onDownloadProgress", this, new JavaFloat(1f));
                listener.JavaCall("onDownloadSucceeded", this, new JavaFile(_path));
            });
        }

        void Fetch(AndroidJavaProxy listener)
        {
            var part = _path + "." + Guid.NewGuid().ToString("N") + ".part";
            using (var response = Java.Send(HttpMethod.Get, _url).EnsureSuccessStatusCode())
            using (var from = response.Content.ReadAsStream())
            using (var to = File.Create(part))
            {
                long total = response.Content.Headers.ContentLength ?? _size, done = 0;
                var buffer = new byte[64 * 1024];
                for (int n; (n = from.Read(buffer, 0, buffer.Length)) > 0;)
                {
                    to.Write(buffer, 0, n);
                    done += n;
                    if (done < total) listener.JavaCall("onDownloadProgress", this, new JavaFloat((float)done / total));
                }
            }
            File.Move(part, _path, true);
            File.SetLastWriteTimeUtc(_path, _updated);
        }
    }
}
