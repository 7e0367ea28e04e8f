using UnityDI.SceneObjectBinding;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    /// <summary>
    /// Base of the components that give an interactive object its behaviour.
    /// </summary>
    public class InteractiveObjectController : SceneObject
    {
        public override void Awake()
        {
            base.Awake();
        }

        public virtual void Start()
        {
        }
    }
}
