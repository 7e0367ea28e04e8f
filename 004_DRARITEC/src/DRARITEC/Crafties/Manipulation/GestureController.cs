using DRARITEC.Crafties.Manipulation.Controllers;
using UnityDI;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Turns the touches of the frame into drags of movable objects, scrolling and taps.
    /// </summary>
    public class GestureController : SceneObject
    {
        private ObjectManipulator _manipulator;

        [Dependency]
        public ObjectManipulatorFactory ManipulatorFactory { private get; set; }

        public ObjectManipulator GetManipulator()
        {
            if (_manipulator == null)
            {
                _manipulator = ManipulatorFactory.Create();
            }
            return _manipulator;
        }

        /// <summary>
        /// A drag that started on a UI icon continues in the scene with this object.
        /// </summary>
        public void TransmitMovableObjectFromNGUI(MovableObject movableObject)
        {
            GetManipulator().MovableObjectSelected = movableObject;
            movableObject.OnDragStarted();
        }
    }
}
