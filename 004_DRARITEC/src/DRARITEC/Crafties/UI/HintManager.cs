using System.Collections.Generic;
using DRARITEC.Crafties.Manipulation.Controllers;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
	/// <summary>
	/// Keeps track of the objects of the current location that hint data checks against.
	/// </summary>
	public class HintManager : MonoBehaviour
	{
		/// <summary>
		/// Movable objects of the location; entries may be destroyed objects (null).
		/// </summary>
		public static List<MovableObject> MovableObjects { get; set; }

		/// <summary>
		/// Names of the static objects of the location.
		/// </summary>
		public static IEnumerable<string> StaticObjects { get; set; }

		/// <summary>
		/// Root of the location's static objects.
		/// </summary>
		public static GameObject StaticRoot { get; set; }
	}
}
