/*
 * A hint that is satisfied when the owner's HandLessCharAnimationController enters any body state
 * listed in CheckBodyStates. Setting Owner moves the subscription from the old controller to the
 * new one, and subscribes only if the new state does not already satisfy the hint. On the first
 * matching state change, the callback unsubscribes itself and raises OnSatisfied.
 */
using System.Collections.Generic;
using System.Linq;

using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Manipulation.Controllers;

namespace DRARITEC.Crafties.UI
{
	public class AnimationStateHintData : RandomHintData
	{
		private HandLessCharAnimationController _animationController;

		public List<CharacterBodyState> CheckBodyStates = new List<CharacterBodyState>();

	    public AnimationStateHintData()
	    {
	    }

	    public AnimationStateHintData(RandomHintData hintData) : base(hintData)
	    {
	    }

	    public override bool IsSatisfied
		{
			get
			{
				// Computed live from the controller's current body state. The setter only writes
				// the base value, which this getter never reads.
				return _animationController != null && CheckBodyStates.Any(state => state == _animationController.BodyState);
			}

			set
			{
				base.IsSatisfied = value;
			}
		}

	    public override CharacterMovableObject Owner
	    {
	        get
	        {
	            return base.Owner;
	        }

	        set
	        {
	            base.Owner = value;

	            if (_animationController != null)
	            {
	                // Unsubscribing first stops a previous owner's controller from still
	                // triggering this hint.
	                _animationController.OnBodyStateChangedCallback -= CharacterAnimationControllerOnBodyStateChanged;
	            }
	            _animationController = value == null ? null : value.GetComponent<HandLessCharAnimationController>();
	            if (_animationController != null && !IsSatisfied)
	            {
	                _animationController.OnBodyStateChangedCallback += CharacterAnimationControllerOnBodyStateChanged;
	            }
	        }
	    }

	    private void CharacterAnimationControllerOnBodyStateChanged(HandLessCharAnimationController sender, CharacterBodyState characterBodyState)
		{
			if (CheckBodyStates.Contains(characterBodyState))
			{
			    sender.OnBodyStateChangedCallback -= CharacterAnimationControllerOnBodyStateChanged;
                // Runs after the unsubscribe, so a later matching change does not raise it again.
                OnSatisfied();
			}
		}
	}
}
