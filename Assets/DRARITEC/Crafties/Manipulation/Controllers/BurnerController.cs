using System;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    /// <summary>
    /// A burner that the player lights and puts out; OnFireCallback reports each change.
    /// </summary>
    public class BurnerController : InteractiveObjectController
    {
        public event Action<bool> OnFireCallback;

        public bool IsFiring { get; private set; }

        public void SetFire(bool firing)
        {
            IsFiring = firing;
            if (OnFireCallback != null)
            {
                OnFireCallback(firing);
            }
        }
    }
}
