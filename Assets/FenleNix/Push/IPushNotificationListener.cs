using System.Collections.Generic;

namespace FenleNix.Push
{
	/// <summary>
	/// Notified for each received push message, with the payload given as a string dictionary.
	/// </summary>
	public interface IPushNotificationListener
	{
		/* receives a message. 
		 * message payload is stored as key/value pairs.
		 */
		void OnNotificationReceived(IDictionary<string, string> message);
	}
}
