using FenleNix.RemoteContent;

namespace FenleNix.Android.RemoteContent {
	/// <summary>
	/// Receives the result of fetching the list of available content; either success or failure is
	/// reported.
	/// </summary>
	public interface IContentListDownloadListener {
		/// <summary>
		/// Called when the download has completed and new data is available
		/// </summary>
		/// <param name="contentInfos">the new data</param>
		void OnDownloadSucceeded (IContent[] contentInfos);

		/// <summary>
		/// Called if something went wrong during the download.
		/// </summary>
		/// <param name="message">An error message</param>
		void OnDownloadFailed (string message);
	}
}
