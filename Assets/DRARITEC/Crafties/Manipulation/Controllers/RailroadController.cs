/*
 * Drives a toy railroad from an open/close switch: the switch's state decides whether the train
 * and its wagons move along their splines, keep their alignment and play their animations. Awake
 * wires the switch callback and gathers the locomotive slot and the two wagon slots in that order,
 * and Start applies the switch's current state once. All movement changes go through SetRoad,
 * which does nothing while the locomotive slot is empty. When the first wagon is taken off, a
 * wagon in the second slot is moved up into the first.
 */
using System.Collections.Generic;
using Assets.Scripts.Manipulation.Drop;
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.Switch;
using UnityEngine;
using UnityDI;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    internal class RailroadController : InteractiveObjectController
    {
        [SerializeField] private AnimationOpenCloseSwitch _openClose;
        [SerializeField] private TrainSlotDropDetector _trainSlot;
        [SerializeField] private TrainSlotDropDetector _firstWagonSlot;
        [SerializeField] private TrainSlotDropDetector _secondWagonSlot;
        /// <summary>
        /// Filled in Awake in the order locomotive, first wagon, second wagon; SetRoad and SetAnim
        /// walk all three.
        /// </summary>
        private readonly List<TrainSlotDropDetector> _slots = new List<TrainSlotDropDetector>();
        
        [Dependency]
        public AnimatedZoomHelper ZoomHelper { private get; set; }

        private bool _roadRun;
        /// <summary>
        /// Mirrors the switch's Closed flag, updated in Start and on each switch callback.
        /// </summary>
        public bool RoadRun { get { return _roadRun; } }
        
        public override void Awake()
        {
            base.Awake();
            _openClose.SwitchCallback += Switch;
            _slots.Add(_trainSlot);
            _slots.Add(_firstWagonSlot);
            _slots.Add(_secondWagonSlot);

            // Only the first wagon slot is watched, so the second wagon moves up when the first is
            // removed.
            _firstWagonSlot.TrainSlotREjectCallback += OnOnSlotRejectedCallbackVagon;
        }     

        public override void Start()
        {
            base.Start();
            // Applies the initial switch state; with no locomotive attached this changes nothing.
            SetRoad(_openClose.Closed);
            _roadRun = _openClose.Closed;
        }

        /// <summary>
        /// Moves the object from the second wagon slot into the first. The second slot is released
        /// with FakeReject before the first slot accepts the object by code, and the position
        /// returned by Accept is then written to the object's transform. An empty second slot
        /// leaves everything as it is.
        /// </summary>
        private void OnOnSlotRejectedCallbackVagon()
        {
            if (_secondWagonSlot.AttachedMovableObject != null)
            {
                var movableObject = _secondWagonSlot.AttachedMovableObject;
                Vector3 position;
                _secondWagonSlot.FakeReject();
                _firstWagonSlot.Accept(movableObject, out position, new AcceptInfo { AcceptType = AcceptType.CodeAccept });
                movableObject.transform.position = position;
            }
        }

        public void Switch(bool closed)
        {
            // Taken from the switch itself rather than from the argument.
            _roadRun = _openClose.Closed;
            SetRoad(closed);
        }

        /// <summary>
        /// With no object in the locomotive slot this returns before touching speeds, alignment or
        /// animations, so the wagons stay as they were. Otherwise each slot's spline speed becomes
        /// 1 when closed and 0 when open; for example, closed = true gives speed 1 and alignment on
        /// for all three slots.
        /// </summary>
        public void SetRoad(bool cloased)
        {
            var carriage = _trainSlot.AttachedMovableObject;
            if (carriage == null)
            {
                return;
            }

            foreach (var slot in _slots)
            {
                SplineWalker train = slot.SplineWalker;
                train.Speed = cloased ? 1 : 0;
                ApplyAlign(slot, cloased);
            }
            SetAnim(cloased);
        }
        
        /// <summary>
        /// Plays or stops the animation controller of whatever each slot holds; slots whose object
        /// has no controller are skipped.
        /// </summary>
        public void SetAnim(bool enabling)
        {
            foreach (var trainSlot in _slots)
            {
                var animController = trainSlot.GetSlotObjectAnimationController();
                if (animController == null)
                {
                    continue;
                }
                if (enabling)
                {
                    animController.Play();
                }
                else
                {
                    animController.Stop();
                }
            }
        }
        
        /// <summary>
        /// Same as the slot version but for a single object, using its
        /// SingleActionAnimationController; with no such controller nothing changes.
        /// </summary>
        public void SetAnim(MovableObject mo, bool enabling)
        {
            var animController = mo.GetComponent<SingleActionAnimationController>();
            if (animController == null)
            {
                return;
            }
            if (enabling)
            {
                animController.Play();
            }
            else
            {
                animController.Stop();
            }
        }     
        
        /// <summary>
        /// Static so it can be used with any slot; a slot without an align controller is left
        /// alone.
        /// </summary>
        public static void ApplyAlign(TrainSlotDropDetector slot, bool setAlign)
        {
            AlignHelper alignController = slot.GetAlignController();
            if (alignController != null)
            {
                alignController.ApplyAlign = setAlign;
            }
        }   
    }
}
