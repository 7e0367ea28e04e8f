namespace FenleNix.Push
{
	/// <summary>
	/// Simple push notification plugin.
	/// Please ensure that target platform adapter is selected in plugin settings
	/// </summary>
	public interface IPushManager
	{
		///<summary>Registers the application for push notifications using the given sender ID.</summary>
		ITask Init(string senderId, IPushNotificationListener listener);

		/// <summary>Registers application with the server to listen on directional messages</summary>
		/*
		 * Allows to send custom messages to a specific device or group of devices. Like:
		 * manager.Subscribe("dev_team");
		 * manager.Subscribe(myUser.Id);
		 */
		ITask Subscribe(string channel);

		/// <summary>Unregisters application with the server to remove from directional messages sending</summary>
		ITask Unsubscribe(string channel);
	}
}
