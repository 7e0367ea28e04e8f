/*
 * Describes one remote content item built from a server JSON entry, with its cached file kept in a
 * "remote_content" folder under the system temp path. FromJson builds an instance and rejects any
 * identifier whose path would leave that folder, since the identifier doubles as the cache file
 * name. The Download methods start tasks that fetch the file only when LatestInCache is false and
 * then turn it into a texture, reader or bundle. The ReadFromCache methods only open the file
 * already on disk. The cache freshness test relies on each download setting the file's write time
 * to Updated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using FenleNix.Impl;
using FenleNix.RemoteContent;

namespace FenleNix.Default.RemoteContent {
	internal class Content : IContent {
		public string Identifier { get; private set; }
		public ContentType Type { get; private set; }
		public DateTime Updated { get; private set; }
		public long Size { get; private set; }

		/// <summary>
		/// True only if a cached file exists and carries the server's update time as its write time;
		/// the download sets it only after a complete save, so a broken-off download does not count.
		/// </summary>
		public bool LatestInCache
		{
			get {
				if (!File.Exists(FilePath)) return false;
				// Exact equality is required, so a file edited locally or saved for an older
				// server time counts as stale.
				return File.GetLastWriteTimeUtc(FilePath) == Updated;
			}
		}

		private static string _cacheDir;
		public static string CacheDir
		{
			get {
				// Computed once and then reused; there is no lock, so two threads may both build
				// the same path.
				if (_cacheDir == null) _cacheDir = Path.Combine(Path.GetTempPath(), "remote_content");
				return _cacheDir;
			}
		}

		public string Url { get; private set; }

		public string FilePath
		{
			get {
				// The identifier is used as the file name as it stands, which is why FromJson
				// checks that it resolves inside CacheDir.
				return Path.Combine(CacheDir, Identifier);
			}
		}

		public static IContent FromJson(IDictionary<string, object> json) {
			// The server's time is UTC; it is parsed as UTC whatever the local time zone.
			var updatedUtc = DateTime.Parse(json["updated_at"].ToString(), CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
			// The JSON "title" becomes both the identifier and the cache file name.
			var identifier = json["title"].ToString();
			if (!IsInsideCacheDir(identifier))
				throw new ArgumentException("Content identifier does not name a file in the cache directory: " + identifier);
			var content = new Content() {
					Identifier = identifier,
					Type = ContentHelper.ParseContentType(json["type"].ToString()),
					Size = Int64.Parse(json["size"].ToString()),
					Updated = updatedUtc
				};
			// A missing key or a value of the wrong type throws here, and ParseResponce treats any
			// throw as failure of the whole list.
			var attachment = (IDictionary<string, object>) json["attachment"];
			content.Url = attachment["url"].ToString();
			return content;
		}

		private static bool IsInsideCacheDir(string identifier) {
			// One trailing separator is added so that a sibling such as "remote_content_x" fails
			// the prefix test. For example, the identifier "../a" resolves beside the folder, not
			// under it, and is rejected.
			var baseDir = Path.GetFullPath(CacheDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
				+ Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(Path.Combine(CacheDir, identifier));
			// The prefix test is ordinal, so it is case-sensitive.
			return fullPath.StartsWith(baseDir, StringComparison.Ordinal);
		}

		public override string ToString()
		{
			var builder = new StringBuilder();
			builder.AppendLine("Identifier: " + Identifier);
			builder.AppendLine("Type: " + Type);
			builder.AppendLine("Updated: " + Updated);
			builder.AppendLine("Size: " + Size);
			// This line reads the file system through LatestInCache.
			builder.AppendLine("Cached: " + LatestInCache);
			builder.AppendLine("Url: " + Url);
			return builder.ToString();
		}

		public IProgressTask<Texture2D> DownloadAsTexture() {
			// Updated is the time the task writes onto the file after a successful download.
			var task = new DownloadTextureTask(this, Updated);
			task.Start();
			return task;
		}

		public IProgressTask<BinaryReader> DownloadAsBinary()
		{
			var task = new DownloadBinaryTask(this, Updated);
			task.Start();
			return task;
		}

		public IProgressTask<StreamReader> DownloadAsText()
		{
			var task = new DownloadTextTask(this, Updated);
			task.Start();
			return task;
		}

		public IProgressTask<AssetBundle> DownloadAsBundle()
		{
			var task = new DownloadBundleTask(this, Updated);
			task.Start();
			return task;
		}

		public ITask<Texture2D> ReadTextureFromCache() {
			var task = new BasicTask<Texture2D>();
			// The absolute path goes to WwwAsyncLoader, which finishes the task. There is no
			// existence check here, so a missing file is left to the loader.
			task.Action = () => WwwAsyncLoader.LoadFile(Path.GetFullPath(FilePath), task);
			task.Start();
			return task;
		}

		public ITask<BinaryReader> ReadBinaryFromCache() {
			var task = new BasicTask<BinaryReader>();
			// Fails at once with no exception when the file is absent; the catch below covers a file
			// that vanishes between the check and the open or cannot be opened.
			if (!File.Exists(FilePath)) {
				task.Finish(false, "File not found");
				return task;
			}

			try {
				// The caller owns the reader and must dispose it to release the file.
				// FileShare.Read still lets other readers open it.
				var reader = new BinaryReader(new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read));
				task.FinishSuccessfully(reader);
			} catch (Exception ex) {
				Log.E("Can't load file " + FilePath, ex);
				task.Finish(false, ex.Message);
			}
			return task;
		}

		public ITask<StreamReader> ReadTextFromCache()
		{
			var task = new BasicTask<StreamReader>();
			if (!File.Exists(FilePath)) {
				task.Finish(false, "File not found");
				return task;
			}
			try {
				var reader = new StreamReader(new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read));
				task.FinishSuccessfully(reader);
			} catch (Exception ex) {
				Log.E("Can't load file " + FilePath, ex);
				task.Finish(false, ex.Message);
			}
			return task;
		}

		public ITask<AssetBundle> ReadBundleFromCache()
		{
			var task = new BasicTask<AssetBundle>();
			// This uses the same loader path as ReadTextureFromCache.
			task.Action = () => WwwAsyncLoader.LoadFile(Path.GetFullPath(FilePath), task);
			task.Start();
			return task;
		}
	}
}
