using System.Collections.Generic;

namespace FenleNix.RemoteContent
{
	/// <summary>
	/// Simple remote content loader, which use unified namespaces ("data" sections)
	/// to define data provided by server. 
	/// </summary>
	public interface IContentManager
	{
		/// <summary>
		/// Retrieves resource URLs and 'last modified' header timestamp from the server
		/// </summary>
		/// <returns>Task with list of IContent resources</returns>
		ITask<IEnumerable<IContent>> RequestContentList();

		/// <summary>
		/// Get cached content list (if available)
		/// </summary>
		/// <returns>List of content</returns>
		IEnumerable<IContent> GetContentList();

		/// <summary>
		/// Simply find a resource in cached list by its unique identifier. 
		/// </summary>
		/// <param name="identifier">Locale-independent globally unique identifier</param>
		/// <returns></returns>
		IContent GetContentById(string identifier);

		/// <summary>
		/// Removes all locally cached data
		/// </summary>
		void ClearCache();
	}
}
