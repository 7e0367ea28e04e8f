using UnityEngine;

namespace DRARITEC.Crafties.Notifications
{
	/// <summary>
	/// The component on "NotificationManager" for the game's local notifications. Nothing calls it
	/// yet.
	/// </summary>
	public class NotificationManager : MonoBehaviour
	{
	}
}
