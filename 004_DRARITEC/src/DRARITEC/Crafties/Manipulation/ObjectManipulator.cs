using DRARITEC.Crafties.Manipulation.Controllers;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Moves the object being dragged and, on release, drops it on a slot or places it in the
    /// scene.
    /// </summary>
    public class ObjectManipulator
    {
        /// <summary>
        /// The object being dragged, or null.
        /// </summary>
        public MovableObject MovableObjectSelected { get; set; }
    }
}
