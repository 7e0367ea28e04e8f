/*
 * Cooks food on skewers over a burner and keeps a frying sound in step with it. The burner's fire
 * callback sets the firing flag, shows or hides the fire slot and makes every skewer slot consume;
 * NeedToConsume also uses this firing flag to let a skewer cook. The sound is re-evaluated
 * whenever the fire changes, a skewer finishes consuming, or a zoom-in ends.
 */
using System.Linq;
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Controllers.Special;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.Interfaces;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    public class SkewerController : InteractiveObjectController, IConsumeDecision
    {
        [Dependency]
        public AnimatedZoomHelper ZoomHelper { private get; set; }

        [Dependency]
        public ObjectManipulator ObjectManipulator { private get; set; }

        [SerializeField]
        private BurnerController _burner;

        [SerializeField]
        private ConsumeSlotDropDetector[] _skewerSlots;

        [SerializeField]
        private ConsumeSlotDropDetector _fireSlot;

        /// <summary>
        /// Last value reported by the burner; read both by the sound rule and by NeedToConsume.
        /// </summary>
        private bool _isFiring;

        private bool _soundPlaying;

        /// <summary>
        /// Plays or stops the sound only when the value changes, so repeated sets with the same
        /// value don't restart it.
        /// </summary>
        private bool SoundPlaying
        {
            get { return _soundPlaying; }
            set
            {
                if (value && !_soundPlaying)
                {
                    Sound.FryUp.Play(transform);
                }
                else if (!value && _soundPlaying)
                {
                    Sound.FryUp.Stop(transform);
                }
                _soundPlaying = value;

            }
        }

        public override void Awake()
        {
            base.Awake();

            // The callbacks are removed on destroy, as the burner and the zoom helper may outlive
            // this object.
            _burner.OnFireCallback += OnFire;

            foreach (var skewerSlot in _skewerSlots)
            {
                skewerSlot.OnConsumed += OnConsumed;
            }

            ZoomHelper.ZoomInFinishedCallback += OnZoomIn;
        }

        public void OnDestroy()
        {
            _burner.OnFireCallback -= OnFire;
            ZoomHelper.ZoomInFinishedCallback -= OnZoomIn;
        }

        public void OnFire(bool isFiring)
        {
            _isFiring = isFiring;
            // The fire slot is active only while the burner fires.
            _fireSlot.gameObject.SetActive(_isFiring);

            if (_isFiring)
            {
                foreach (var slot in _skewerSlots)
                {

                    slot.Consume();
                }
            }

            UpdateSoundPlaying();
        }

        public void OnZoomIn(MovableObject movable)
        {
            UpdateSoundPlaying();
        }

        public void OnConsumed(MovableObject mo)
        {
            UpdateSoundPlaying();
        }

        public void UpdateSoundPlaying()
        {
            // The sound is on only while firing and while at least one skewer holds an object
            // other than the one the manipulator has selected. For example, firing while the only
            // skewered item is selected gives silence.
            SoundPlaying = _isFiring &&
                           _skewerSlots.Any(
                               s => s.AttachedMovableObject != null &&
                                    s.AttachedMovableObject != ObjectManipulator.MovableObjectSelected);
        }

        /// <summary>
        /// The fire slot always consumes. A skewer slot consumes only while firing, and only when
        /// its object has no ICooked component reporting cooked. The slot's attached object is read
        /// without a null check, so it is expected to be present.
        /// </summary>
        public bool NeedToConsume(ConsumeSlotDropDetector slot, MovableObject otherObject)
        {
            if (slot == _fireSlot)
            {
                return true;
            }

            var cooked = slot.AttachedMovableObject.GetComponentInChildren<ICooked>();
            if (cooked != null && cooked.IsCooked)
            {
                return false;
            }

            return _isFiring;
        }
    }
}
