/*
 * Base for spots where a character is placed and reacts when one of its hands holds a particular
 * object. Accepting a character into the slot sets CharController, which hooks every hand slot of
 * the character, checks what the hands already hold, and sets the body to Stand if nothing
 * matches. A hand object whose name equals the filter becomes SpecialObject, and subclasses get
 * OnSpecialObjectFound; dragging that object away clears it with OnSpecialObjectLost(false). When
 * the character is rejected, subclasses get OnSpecialObjectLost(true) and all subscriptions are
 * dropped.
 */
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Manipulation.Drop;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers.Special
{
    public abstract class CharacterWithSpecialObjectController : InteractiveObjectController, ISlotAcceptor
    {
        /// <summary>
        /// Compared with the object's GameObject name, which must match exactly.
        /// </summary>
        [SerializeField]
        private string _specialObjectFilter;

        private HandLessCharAnimationController _charController;
        /// <summary>
        /// Hand slots of the current character, fetched again on each controller change and used to
        /// unsubscribe on rejection.
        /// </summary>
        private HandSlotDropDetector[] _hands;
        private MovableObject _specialObject;

        protected abstract void OnSpecialObjectFound();

        /// <summary>
        /// In this class characterLeaving is true only when called from OnSlotRejected;
        /// SpecialObject and CharController are still set whenever it is called.
        /// </summary>
        protected abstract void OnSpecialObjectLost(bool characterLeaving);

        protected HandLessCharAnimationController CharController
        {
            get { return _charController; }
            // Unsubscribes from the old character's hands first. When set to null, it drops the
            // special object while the old controller is still assigned, so subclasses can still
            // use it. The new controller is stored before its hands are checked, because CheckSlot
            // needs CharController to be set.
            private set
            {
                if (_charController != null)
                {
                    _hands = _charController.GetComponentsInChildren<HandSlotDropDetector>();
                    foreach (var slot in _hands)
                    {
                        slot.OnSlotAcceptCallback -= OnHandSlotAccepted;
                    }
                }

                if (value == null && _specialObject != null)
                {
                    SpecialObject = null;
                }

                _charController = value;

                if (_charController != null)
                {
                    _hands = _charController.GetComponentsInChildren<HandSlotDropDetector>();
                    foreach (var slot in _hands)
                    {
                        CheckSlot(slot);
                        slot.OnSlotAcceptCallback += OnHandSlotAccepted;
                    }

                    // Stand is set only when no hand already holds the special object, so the body
                    // state chosen for a found object is not overwritten.
                    if (SpecialObject == null)
                    {
                        _charController.SetBodyState(CharacterBodyState.Stand);
                    }
                }
            }
        }

        protected MovableObject SpecialObject
        {
            get { return _specialObject; }
            // The first special object wins, and a second one is ignored until the first is
            // cleared. The field is set before OnSpecialObjectFound runs and cleared only after
            // OnSpecialObjectLost runs, so subclasses can read SpecialObject in both.
            private set
            {
                if (value != null)
                {
                    if (_specialObject != null)
                    {
                        return;
                    }

                    _specialObject = value;
                    _specialObject.OnDragStartedCallback += OnSpecialObjectDragStarted;
                    OnSpecialObjectFound();
                }
                else
                {
                    if (_specialObject == null)
                    {
                        return;
                    }
                    OnSpecialObjectLost(false);
                    _specialObject.OnDragStartedCallback -= OnSpecialObjectDragStarted;
                    _specialObject = null;
                }
            }
        }

        private void OnHandSlotAccepted(SlotDropDetector slot, MovableObject movableObject)
        {
            CheckSlot(slot);   
        }

        private void CheckSlot(SlotDropDetector slot)
        {
            // Needs a character to be present, and the object's name must match the filter
            // exactly.
            if (CharController != null && slot.AttachedMovableObject != null && slot.AttachedMovableObject.name == _specialObjectFilter)
            {
                SpecialObject = slot.AttachedMovableObject;
            }
        }

        private void OnSpecialObjectDragStarted(MovableObject specialObject)
        {
            SpecialObject = null;
        }

        public SlotAcceptResult OnSlotAccept(MovableObject characterObject, SlotDropDetector slot)
        {
            CharController = characterObject.GetComponent<HandLessCharAnimationController>();
            return SlotAcceptResult.Accept;
        }

        /// <summary>
        /// Calls the subclass with characterLeaving true, then resets the fields directly,
        /// bypassing the setters so OnSpecialObjectLost is not called a second time.
        /// </summary>
        public virtual void OnSlotRejected(MovableObject characterObject, SlotDropDetector slot)
        {
            if (_charController != null && _specialObject != null)
            {
                OnSpecialObjectLost(true);
            }
            if (_specialObject != null)
            {
                _specialObject.OnDragStartedCallback -= OnSpecialObjectDragStarted;
            }
            _charController = null;
            _specialObject = null;

            foreach (var hand in _hands)
            {
                hand.OnSlotAcceptCallback -= OnHandSlotAccepted;
            }
        }

        /// <summary>
        /// Same setup as OnSlotAccept, without returning a result.
        /// </summary>
        public void OnForceAccept(MovableObject characterObject, SlotDropDetector slot)
        {
            CharController = characterObject.GetComponent<HandLessCharAnimationController>();
        }
    }
}
