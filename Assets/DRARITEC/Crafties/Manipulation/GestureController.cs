/*
 * Reads only the first non-null touch each frame and runs a press, move and release cycle. Press
 * records where the finger went down and what it hit. Move decides once between dragging that
 * movable object and scrolling the view. Release drops the dragged object or, if nothing was
 * dragged or scrolled, treats the press as a tap. The manipulator is created on first use and is
 * shared with drags handed over from the UI.
 */
using System.Linq;
using DRARITEC.Crafties.CameraControllers;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Statistics;
using DRARITEC.Crafties.UserInput;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Touch = DRARITEC.Crafties.UserInput.Touch;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Turns the touches of the frame into drags of movable objects, scrolling and taps. The first
    /// finger counts; it becomes a drag once it has moved Config.DragDistance pixels: of the
    /// movable object it went down on, else of the view. A double tap on a movable object zooms in
    /// on it, and a tap while zoomed in zooms out.
    /// </summary>
    public class GestureController : SceneObject
    {
        private const float DoubleTapTime = 0.3f;

        private ObjectManipulator _manipulator;
        private Camera _camera;
        private AnimatedZoomHelper _zoomHelper;
        private bool _touching;
        private bool _scrolling;
        private Vector2 _startPosition;
        private Vector2 _lastPosition;
        private GameObject _touched;
        private MovableObject _touchedMovable;
        private MovableObject _lastTapped;
        private float _lastTapTime;

        [Dependency]
        public ObjectManipulatorFactory ManipulatorFactory { private get; set; }

        [Dependency]
        public IInputController InputController { private get; set; }

        [Dependency]
        public CraftiesConfig Config { private get; set; }

        [Dependency]
        public ScrollController ScrollController { private get; set; }

        [Dependency]
        public StatsCollector Stats { private get; set; }

        public override void Awake()
        {
            base.Awake();
            _camera = GetComponent<Camera>();
            _zoomHelper = GetComponent<AnimatedZoomHelper>();
        }

        /// <summary>
        /// Built by ManipulatorFactory on the first call, so that dependency must be injected by
        /// then; every later call returns the same instance, so the drag it holds carries over
        /// between frames and between this class and UI hand-overs.
        /// </summary>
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
            GetManipulator().StartDrag(movableObject);
        }

        private void Update()
        {
            var touch = InputController.Touches.FirstOrDefault(t => t != null);
            if (touch == null)
            {
                if (_touching)
                {
                    Release();
                }
                return;
            }

            if (!_touching || touch.TouchFirstFrame)
            {
                Press(touch);
            }
            else
            {
                Move(touch);
            }
            // Stored after Press or Move because Release runs on a frame with no touch to read,
            // and it drops the object at this last known position.
            _lastPosition = touch.Position;
        }

        private void Press(Touch touch)
        {
            _touching = true;
            _scrolling = false;
            _startPosition = touch.Position;
            RaycastHit hit;
            // Only the nearest collider under the finger counts, and a hit on a child collider
            // still finds its MovableObject through GetComponentInParent.
            _touched = Physics.Raycast(_camera.ScreenPointToRay(touch.Position), out hit) ? hit.collider.gameObject : null;
            _touchedMovable = _touched == null ? null : _touched.GetComponentInParent<MovableObject>();
        }

        private void Move(Touch touch)
        {
            var manipulator = GetManipulator();
            // The choice is made once per press, when the finger has moved Config.DragDistance
            // from where it went down: a press on a movable object starts its drag, any other
            // press scrolls; skipped while an object is already dragged, such as one handed over
            // from the UI.
            if (manipulator.MovableObjectSelected == null && !_scrolling
                && (touch.Position - _startPosition).magnitude >= Config.DragDistance)
            {
                if (_touchedMovable != null)
                {
                    manipulator.StartDrag(_touchedMovable);
                }
                else
                {
                    _scrolling = true;
                }
            }

            if (manipulator.MovableObjectSelected != null)
            {
                manipulator.Drag(touch.Position);
                // Dragging still works when no ScrollController is injected; only the scrolling is
                // left out.
                if (ScrollController != null)
                {
                    ScrollController.ScrollOnDragToBorder(touch.Position);
                }
            }
            else if (_scrolling && ScrollController != null)
            {
                ScrollController.Scroll(touch);
            }
        }

        private void Release()
        {
            _touching = false;
            var manipulator = GetManipulator();
            // A press that neither dragged nor scrolled and hit some collider counts as a tap; a
            // press on empty space does nothing.
            if (manipulator.MovableObjectSelected != null)
            {
                manipulator.Drop(_lastPosition);
            }
            else if (!_scrolling && _touched != null)
            {
                Tap();
            }
        }

        private void Tap()
        {
            Stats.ItemTap(_touched);
            // While zoomed in, any tap zooms out. Otherwise the same movable object tapped twice
            // within DoubleTapTime zooms in, e.g. taps at 1.0 and 1.25 seconds.
            if (_zoomHelper.IsZoomedIn)
            {
                _zoomHelper.ZoomOut();
            }
            else if (_touchedMovable != null && _touchedMovable == _lastTapped && Time.time - _lastTapTime < DoubleTapTime)
            {
                _zoomHelper.ZoomIn(_touchedMovable);
            }
            // Recorded on every tap, zoom-out taps and taps on non-movable objects (stored as
            // null) included, so a tap elsewhere cancels a pending double tap.
            _lastTapped = _touchedMovable;
            _lastTapTime = Time.time;
        }
    }
}
