/*
 * Toasts items dropped into the toaster slot and makes the toaster edible while it holds something
 * ready. TryAccept checks the item's state containers against the state changes defined for this
 * object's name. A matching change to a possible roasted state means Cook, a change to "Hold"
 * means Hold, and a painted item or no match means Wrong. On Cook the item is accepted, and once
 * it is placed the slot tweens in, the roasted state switches, the slot tweens out and the Food
 * flag is set; forced acceptance switches the state at once. Eating destroys the held item and
 * removes the Food flag.
 */
using System.Linq;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.Interfaces;
using DRARITEC.Crafties.Manipulation.StatesContainers;
using UnityEngine;
using DG.Tweening;
using DRARITEC.Crafties.Config;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    public class TosterController : InteractiveObjectController, ISlotAcceptor, IEatable
    {
        [SerializeField] private SlotDropDetector _slot;
        [SerializeField] private AnimationCurve _putIn;
        [SerializeField] private AnimationCurve _putOut;

        /// <summary>
        /// The MovableObject on this object or a parent; its flags gain Food while the toaster is
        /// edible.
        /// </summary>
        protected MovableObject _movableComponent;
        /// <summary>
        /// Saved in Awake so that SetEatable always builds on the original flags.
        /// </summary>
        private ItemType _movableDefaultFlags;
        /// <summary>
        /// Written by TryAccept and read later when the roasted state is applied, so it holds the
        /// value from the most recent check.
        /// </summary>
        private string _changeTo;

        public override void Awake()
        {
            base.Awake();

            _movableComponent = GetComponentInParent<MovableObject>();
            _movableDefaultFlags = _movableComponent.ItemCurrentFlags;
        }

        enum TosterResult
        {
            Cook,
            Hold,
            Wrong
        }

        private TosterResult TryAccept(MovableObject otherObject)
        {
            var result = TosterResult.Wrong;

            // Only components on the object itself are checked, not those on its children.
            StatesContainer[] containers = otherObject.GetComponents<StatesContainer>();
            foreach (StatesContainer cont in containers)
            {
                if (cont.ContainerGroup == "Roasted")
                {
                    var stateChanges = otherObject.GetStateChangesWith(name);
                    foreach (StateChange sc in stateChanges)
                    {
                        if (cont.CheckCondition(sc.From))
                        {
                            if (cont.IsPossibleState(sc.To))
                            {
                                _changeTo = sc.To;
                                result = TosterResult.Cook;
                                // This break leaves only the state-change loop; later containers
                                // are still checked.
                                break;
                            }
                            else if (sc.To == "Hold")
                            {
                                result = TosterResult.Hold;
                                break;
                            }
                        }
                    }
                }
                else if (cont.ContainerGroup == "Color" && !cont.IsEmptyOrDefault)
                {
                    // A painted item ends the whole search as Wrong and overrides an earlier Cook
                    // or Hold, so painted items are never toasted, whatever the container order.
                    result = TosterResult.Wrong;
                    break;
                }
            }

            if (result == TosterResult.Cook)
            {
                DRARITEC.Crafties.Audio.Sound.ToasterPush.Play(transform);
            }
            else if (result == TosterResult.Hold)
            {
                // Hold makes the toaster edible straight away, without any animation.
                SetEatable(true);
            }

            return result;
        }

        public SlotAcceptResult OnSlotAccept(MovableObject otherObject, SlotDropDetector slot)
        {
            var cookingResult = TryAccept(otherObject);

            if (cookingResult == TosterResult.Cook)
            {
                // The animation waits until the item is placed; StartAnimate unsubscribes itself.
                otherObject.OnPlacedCallback += StartAnimate;
            }

            if (cookingResult == TosterResult.Cook || cookingResult == TosterResult.Hold)
            {
                return SlotAcceptResult.Accept;
            }

            return SlotAcceptResult.DontAccept;
        }

        public void OnSlotRejected(MovableObject otherObject, SlotDropDetector slot)
        {
            SetEatable(false);
        }

        public void OnForceAccept(MovableObject otherObject, SlotDropDetector slot)
        {
            var cookingResult = TryAccept(otherObject);

            if (cookingResult == TosterResult.Cook)
            {
                // Forced acceptance skips the animation and applies the roasted state immediately;
                // the push sound from TryAccept still plays.
                otherObject.GetComponents<StatesContainer>().First(c => c.ContainerGroup == "Roasted").ChangeState(_changeTo, true);
                SetEatable(true);
            }
        }

        private void StartAnimate(MovableObject otherObject)
        {
            otherObject.OnPlacedCallback -= StartAnimate;
            // Each DOTween move shifts the slot by 1 on local Y, relative to its current position,
            // over 1 second, shaped by its curve. The roasted state changes between the two moves,
            // and the Food flag is set after the second.
            _slot.transform
                .DOLocalMoveY(1, 1)
                .SetEase(_putIn)
                .SetRelative()
                .OnComplete(() =>
                {
                    otherObject.GetComponents<StatesContainer>().First(c => c.ContainerGroup == "Roasted").ChangeState(_changeTo, true);
                    _slot.transform
                        .DOLocalMoveY(1, 1)
                        .SetEase(_putOut)
                        .SetRelative()
                        .OnComplete(() =>
                        {
                            SetEatable(true);
                        });
                })
                ;
        }

        /// <summary>
        /// With default flags F, true gives F | Food and false gives back F, so repeated calls
        /// never stack.
        /// </summary>
        private void SetEatable(bool eatable)
        {
            if (eatable)
            {
                _movableComponent.ItemCurrentFlags = _movableDefaultFlags | ItemType.Food;
            }
            else
            {
                _movableComponent.ItemCurrentFlags = _movableDefaultFlags;
            }
        }


        public void OnEat()
        {
            // An empty slot leaves everything unchanged.
            if (_slot.AttachedMovableObject != null)
            {
                _slot.DestroyAttachedObject();
                SetEatable(false);
            }
        }
    }
}
