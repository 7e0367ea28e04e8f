using System.IO;
using UnityEngine;

namespace FenleNix.RemoteContent
{
	/// <summary>
	/// Type of content that came from server (using 'type' data property) 
	/// or defined from mime-type or resource headers
	/// </summary>
	public enum ContentType
	{
		/// <summary>Text/plain</summary>
		Text,
		/// <summary>Image/png</summary>
		Image,
		/// <summary>Everything else or if type is not provided</summary>
		Binary,
		/// <summary>Not specified application type</summary>
		Unknown
	}

	/// <summary>
	/// Describes one server resource. Size is -1 when the length is unknown, and Updated falls back
	/// to the UNIX epoch when it cannot be parsed. LatestInCache compares the cached copy's Updated
	/// value against the server's. The Download methods return progress tasks whose Progress runs
	/// from 0.0 to 1.0, and 1.0 appears only when Finished is true. The cache readers never contact
	/// the server and fail with NotFoundError when nothing is cached, so call LatestInCache first
	/// if the data must be current.
	/// </summary>
	public interface IContent
	{
		/// <summary>
		/// Locale-independent globally unique identifier
		/// </summary>
		string Identifier { get; }

		/// <summary>
		/// Type of content
		/// </summary>
		ContentType Type { get; }

		/// <summary>
		/// Date and time of the latest update on the server
		/// If time can't parsed it automatically assigned to UNIX epoch
		/// </summary>
		System.DateTime Updated { get; }

		/// <summary>
		/// Length in bytes if server response contains Content-Length header or if it's defined through data properties. 
		/// -1 otherwise
		/// </summary>
		long Size { get; }

		/// <summary>
		/// Return true if resource was cached after previous download 
		/// and its Updated property equals to the actual server value 
		/// (which means we don't need to re-download it)
		/// </summary>
		bool LatestInCache { get; }


		/// <summary>
		/// Asynchronously loads resource
		/// </summary>
		/// <returns>Task with Texture2D result</returns>
		IProgressTask<Texture2D> DownloadAsTexture();

		/// <summary>
		/// Asynchronously loads resource
		/// </summary>
		/// <returns>Task with BinaryReader result</returns>
		IProgressTask<BinaryReader> DownloadAsBinary();

		/// <summary>
		/// Asynchronously loads resource
		/// </summary>
		/// <returns>Task with StreamReader result</returns>
		IProgressTask<StreamReader> DownloadAsText();

		/// <summary>
		/// Asynchronously loads resource
		/// </summary>
		/// <returns>Task with AssetBundle result</returns>
		IProgressTask<AssetBundle> DownloadAsBundle();

		/// <summary>
		/// Asynchronously loads resource from local cache.
		/// Check LatestInCache property if you need to know is data validity.
		/// </summary>
		/// <returns>Task with Texture2D result or NotFoundError if not exist</returns>
		ITask<Texture2D> ReadTextureFromCache();

		/// <summary>
		/// Asynchronously loads resource from local cache.
		/// Check LatestInCache property if you need to know is data validity.
		/// </summary>
		/// <returns>Task with BinaryReader result or NotFoundError if not exist</returns>
		ITask<BinaryReader> ReadBinaryFromCache();

		/// <summary>
		/// Asynchronously loads resource from local cache.
		/// Check LatestInCache property if you need to know is data validity.
		/// </summary>
		/// <returns>Task with StreamReader result or NotFoundError if not exist</returns>
		ITask<StreamReader> ReadTextFromCache();

		/// <summary>
		/// Asynchronously loads resource from local cache.
		/// Check LatestInCache property if you need to know is data validity.
		/// </summary>
		/// <returns>Task with AssetBundle result or NotFoundError if not exist</returns>
		ITask<AssetBundle> ReadBundleFromCache();
	}
}
