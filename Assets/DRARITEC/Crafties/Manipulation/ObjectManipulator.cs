using System.Linq;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Extensions;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.StatesContainers;
using DRARITEC.Crafties.Manipulation.Surface;
using DRARITEC.Crafties.Spawn;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.Statistics;
using DRARITEC.Crafties.UI;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Moves the object being dragged and, on release, drops it on a slot or places it in the
    /// scene. The object stays in the slot it was taken from until it lands somewhere else; an
    /// object a slot does not keep goes back to where it was taken from. Let go on another item's
    /// "Put" place, the two items interact when the items config has an interaction for the pair.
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

        [Dependency]
        public IItemsConfig ItemsConfig { private get; set; }

        [Dependency]
        public MovableObjectSpawner Spawner { private get; set; }

        [Dependency]
        public StatsCollector Stats { private get; set; }

        [Dependency]
        public ObjectIndexer ObjectIndexer { private get; set; }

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
        /// Releases the object at the screen position: over the UI it leaves the scene (a character
        /// over the character panel goes to the panel), on an item it interacts with they interact,
        /// on a free slot the slot decides, elsewhere it is put on the surface under the finger. An
        /// object that its interaction does not keep is gone.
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
            // An interaction happens here; a dragged item that it keeps is then dropped as usual.
            else if (Interact(movableObject, InteractionTarget(ray, movableObject)) && movableObject.LifeCycle == LifeCycle.Destroying)
            {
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
            string sceneName;
            if (dropInfo.Type != DropTargetType.OutOfScene && movableObject.LifeCycle != LifeCycle.Destroying)
            {
                movableObject.OnPlaced();
            }
            // Over the character panel, a character that its panel icon's handler (if any) has not
            // taken back, so not recorded as in the panel, goes to the panel, wherever it is parented.
            else if (dropInfo.Type == DropTargetType.OutOfScene
                     && ObjectIndexer.PanelState.Characters.TryGetValue(movableObject.name, out sceneName) && sceneName != "LOC_Panel")
            {
                var panel = UICamera.hoveredObject.GetComponentInParent<CharacterPanelPopup>();
                if (panel != null && panel.TryToTransmitMovableObjectFromGame(movableObject))
                {
                    Sound.CharPushToPanel.Play();
                }
            }
        }

        /// <summary>
        /// The item whose "Put" place (InteractionDrop) is nearest under the ray, or null.
        /// </summary>
        private static MovableObject InteractionTarget(Ray ray, MovableObject movableObject)
        {
            foreach (var hit in Surface.SurfaceFinder.Hits(ray, movableObject))
            {
                var item = hit.collider.GetComponentInParent<MovableObject>();
                if (item != null && item.InteractionDrop != null && item.InteractionDrop.gameObject == hit.collider.gameObject)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The interaction of the pair from either item's config entry (its item is First, the
        /// other Second) when both items are in the states it allows (an empty allow state allows
        /// any): the results are spawned at the target's "Put" place, each gets the rule's state
        /// and sound, and the items the rule does not keep are despawned. False when there is none.
        /// </summary>
        private bool Interact(MovableObject dragged, MovableObject target)
        {
            if (target == null)
            {
                return false;
            }

            MovableObject first = target, second = dragged;
            InteractionResult result;
            if (!ItemsConfig.GetItemInfo(first.name).Interactions.TryGetValue(second.name, out result))
            {
                first = dragged;
                second = target;
                if (!ItemsConfig.GetItemInfo(first.name).Interactions.TryGetValue(second.name, out result))
                {
                    return false;
                }
            }
            if (result.Interaction != InteractionType.Create || !Allows(first, result.FirstAllowState) || !Allows(second, result.SecondAllowState))
            {
                return false;
            }

            for (var i = 0; i < result.Quantity; i++)
            {
                var created = Spawner.Spawn(result.Result, target.InteractionDrop.transform.position);
                created.GetIOControllerChildrens<StatesContainer>().ChangeStateOnCreation(result, created.transform);
                Stats.ItemCraft(created.gameObject);
            }
            if (result.KeepStatus == InteractionKeepStatus.DestroyBoth || result.KeepStatus == InteractionKeepStatus.KeepSecond)
            {
                Spawner.Despawn(first);
            }
            if (result.KeepStatus == InteractionKeepStatus.DestroyBoth || result.KeepStatus == InteractionKeepStatus.KeepFirst)
            {
                Spawner.Despawn(second);
            }
            dragged.OnInteractionComplete(target);
            return true;
        }

        private static bool Allows(MovableObject movableObject, string state)
        {
            return string.IsNullOrEmpty(state) || movableObject.GetIOControllerChildrens<StatesContainer>().CheckState(state);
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
