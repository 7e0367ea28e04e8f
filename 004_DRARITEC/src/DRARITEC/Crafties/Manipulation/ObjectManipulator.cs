using System.Linq;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.Surface;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Moves the object being dragged and, on release, drops it on a slot or places it in the
    /// scene. The object stays in the slot it was taken from until it lands somewhere else; an
    /// object a slot does not keep goes back to where it was taken from.
    /// </summary>
    public class ObjectManipulator
    {
        private Plane _dragPlane;
        private Vector3 _startPosition;
        private SlotDropDetector _startSlot;

        [Dependency]
        public Camera Camera { private get; set; }

        [Dependency]
        public ISurfaceFinder SurfaceFinder { private get; set; }

        /// <summary>
        /// The object being dragged, or null.
        /// </summary>
        public MovableObject MovableObjectSelected { get; set; }

        /// <summary>
        /// Picks the object up; an object rerouted to another hands the drag on to it.
        /// </summary>
        public void StartDrag(MovableObject movableObject)
        {
            while (movableObject.RerouteMovableObject != null)
            {
                movableObject = movableObject.RerouteMovableObject;
            }

            MovableObjectSelected = movableObject;
            _startPosition = movableObject.transform.position;
            var parent = movableObject.transform.parent;
            _startSlot = parent == null ? null : parent.GetComponent<SlotDropDetector>();
            // The object moves in the plane facing the camera at its own depth.
            _dragPlane = new Plane(Camera.transform.forward, _startPosition);
            movableObject.EnablePhysics(false);
            movableObject.OnDragStarted();
        }

        public void Drag(Vector2 screenPosition)
        {
            var ray = Camera.ScreenPointToRay(screenPosition);
            float enter;
            if (_dragPlane.Raycast(ray, out enter))
            {
                MovableObjectSelected.transform.position = ray.GetPoint(enter);
            }
        }

        /// <summary>
        /// Releases the object at the screen position: over the UI it leaves the scene, on a free
        /// slot the slot decides, elsewhere it is put on the surface under the finger.
        /// </summary>
        public void Drop(Vector2 screenPosition)
        {
            var movableObject = MovableObjectSelected;
            var ray = Camera.ScreenPointToRay(screenPosition);
            var dropInfo = new DropInfo { Type = DropTargetType.Scene };
            var slot = Surface.SurfaceFinder.Hits(ray, movableObject)
                .Select(h => h.collider.GetComponent<SlotDropDetector>())
                .FirstOrDefault(s => s != null && (s.AttachedMovableObject == null || s == _startSlot));

            if (UICamera.hoveredObject != null && UICamera.hoveredObject != Camera.gameObject)
            {
                dropInfo.Type = DropTargetType.OutOfScene;
                LeaveStartSlot(movableObject);
            }
            else if (slot != null)
            {
                dropInfo.Type = DropTargetType.Slot;
                Vector3 position;
                if (slot != _startSlot
                    && slot.Accept(movableObject, out position, new AcceptInfo { AcceptType = AcceptType.UserAccept }) == SlotAcceptResult.Accept)
                {
                    movableObject.transform.position = position;
                    LeaveStartSlot(movableObject);
                }
                else
                {
                    movableObject.transform.position = _startPosition;
                }
            }
            else
            {
                Vector3 point;
                if (SurfaceFinder.FindSurface(ray, movableObject, out point))
                {
                    movableObject.transform.position = point;
                }
                LeaveStartSlot(movableObject);
                movableObject.EnablePhysics(true);
            }

            // Listeners of the drag's end still see the object as the one selected.
            movableObject.OnDragFinished(dropInfo);
            MovableObjectSelected = null;
            if (dropInfo.Type != DropTargetType.OutOfScene)
            {
                movableObject.OnPlaced();
            }
        }

        private void LeaveStartSlot(MovableObject movableObject)
        {
            if (_startSlot != null && _startSlot.AttachedMovableObject == movableObject)
            {
                _startSlot.Reject();
            }
            _startSlot = null;
        }
    }
}
