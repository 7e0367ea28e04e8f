using UnityDI;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Crafties.NodeCanvasHelper
{
	/// <summary>
	/// The UI state machine's way to the scenes (on "UIController"): its actions call these
	/// methods.
	/// </summary>
	public class SceneNavigationHelper : SceneObject
	{
		[Dependency]
		public SceneController SceneController { private get; set; }

		public void SwitchScene(string scene)
		{
			SceneController.SwitchScene(scene);
		}
	}
}
