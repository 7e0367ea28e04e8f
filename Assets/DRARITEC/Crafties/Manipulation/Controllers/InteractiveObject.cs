using UnityDI.SceneObjectBinding;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    /// <summary>
    /// Anything in a location the player can interact with.
    /// </summary>
    public class InteractiveObject : SceneObject
    {
    }
}
