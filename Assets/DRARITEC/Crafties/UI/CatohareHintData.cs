/*
 * A consumption hint for a character that switches between Cat and Hare states. On the first owner
 * assignment, it caches that owner's animation controller and its state at that moment. CanBeShown
 * uses the current state, while the accept handler uses the cached initial state. An owner that
 * started as Cat is satisfied by an object named "Carrot". Otherwise the hint is satisfied by
 * "Fish", or by an object whose StatesContainer's previous state mentions "Fish".
 */
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.StatesContainers;

namespace DRARITEC.Crafties.UI
{
	public class CatohareHintData : ConsumeHintData
	{
		private CatoHareCharAnimationController _animationController;
		private CatoHareCharAnimationController.CatohareStates _initialState;

	    public CatohareHintData()
	    {
	    }

	    public CatohareHintData(RandomHintData hintData): base(hintData)
	    {
	    }

        public override CharacterMovableObject Owner
        {
            get
            {
                return base.Owner;
            }

            set
            {
                // A null owner is ignored, so the previous owner and the cached controller stay.
                if (value == null)
                {
                    return;
                }

                base.Owner = value;

                // The controller and the initial state are captured once; later owner assignments
                // do not refresh them.
                if (_animationController == null)
                {
                    _animationController = Owner.GetComponent<CatoHareCharAnimationController>();
                    _initialState = _animationController.CurrentCatohareState;
                }
            }
        }

        public CatoHareCharAnimationController.CatohareStates CurrentState
        {
            get
            {
                // Without a controller, the state counts as Cat.
                return _animationController == null ? CatoHareCharAnimationController.CatohareStates.Cat : _animationController.CurrentCatohareState;
            }
        }

        public override bool CanBeShown
        {
            get
            {
                // && binds tighter than ||, so this reads as (Cat and "Carrot") or (Hare and
                // "Fish"). For example, Hare with "Carrot" gives false.
                return CurrentState == CatoHareCharAnimationController.CatohareStates.Cat && ConcreteConsumableName == "Carrot" ||
                       CurrentState == CatoHareCharAnimationController.CatohareStates.Hare && ConcreteConsumableName == "Fish";
            }
        }

        protected override void ConsumeSlotOnAccepted(InteractiveDropObject sender, MovableObject acceptedMovableObject)
		{
			if (_animationController != null)
			{
				if (_initialState == CatoHareCharAnimationController.CatohareStates.Cat)
				{
					if (acceptedMovableObject.name == "Carrot")
					{
						OnSatisfied();
						// The handler removes itself, so later drops cannot raise satisfaction
						// again.
						sender.Accepted -= ConsumeSlotOnAccepted;
					}
				}
				else
				{
					var opState = acceptedMovableObject.GetComponentInChildren<StatesContainer>();
					// This also accepts an object whose name changed, as long as its container's
					// previous state contained "Fish".
					if (acceptedMovableObject.name == "Fish" || (opState != null && opState.PreviousState != null && opState.PreviousState.Contains("Fish")))
					{
						OnSatisfied();
						sender.Accepted -= ConsumeSlotOnAccepted;
					}
				}
			}
		}
	}
}
