namespace FenleNix.Android.RemoteContent {
	/// <summary>
	/// The interface for listening to the result of the download. It has a callback for success and failure and it has a progress updater.
	/// </summary>
	public interface IDownloadFinishedListener {
		/// <summary>
		/// Called when the download is successful.
		/// </summary>
		/// <param name="filePath">File path of the downloaded asset.</param>
		void OnDownloadSucceeded (string filePath);

		/// <summary>
		/// Called when the total progress for the asset is updated.
		/// </summary>
		/// <param name="progress">The progress.</param>
		void OnDownloadProgress (float progress);

		/// <summary>
		/// Called when the download fails.
		/// </summary>
		/// <param name="errorMessage">Error that occured.</param>
		void OnDownloadFailed (string errorMessage);
	}
}
