using System;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    /// <summary>
    /// An interactive object that movable objects can be dropped on; Accepted reports each object
    /// it takes.
    /// </summary>
    public class InteractiveDropObject : InteractiveObject
    {
        public event Action<InteractiveDropObject, MovableObject> Accepted;

        protected void OnAccepted(MovableObject movableObject)
        {
            if (Accepted != null)
            {
                Accepted(this, movableObject);
            }
        }
    }
}
