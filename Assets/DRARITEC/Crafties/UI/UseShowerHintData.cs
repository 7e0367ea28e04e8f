/*
 * Hint data satisfied when the owner has a FloatingSlotAnimator among its parents while the first
 * OpenCloseController under the hint root is open. The Owner setter hooks the owner's placement
 * callback and the shower's OnOpen event. Either event triggers a check, and a check that passes
 * detaches both handlers before calling OnSatisfied.
 */
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Controllers;
using Logic;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
	public class UseShowerHintData : RandomHintData
	{
		private OpenCloseController _shower;
		public UseShowerHintData(RandomHintData hintData) : base(hintData) { }
		public UseShowerHintData() { }

		public override CharacterMovableObject Owner
		{
			get
			{
				return base.Owner;
			}
			set
			{
				// The previous owner and shower are unsubscribed first, so a reassignment never
				// leaves a handler behind.
				if(Owner != null)
				{
					Owner.OnPlacedCallback -= OwnerOnOnPlacedCallback;
				}
				if(_shower != null)
				{
					_shower.OnOpen -= ShowerOnOpen;
				}

				base.Owner = value;


				if(Owner != null)
				{
					Owner.OnPlacedCallback += OwnerOnOnPlacedCallback;
				}

				// Clearing Owner stops here, after the handlers are detached, and keeps the old
				// shower reference.
				if(value == null)
				{
					return;
				}

				// Takes the first OpenCloseController found under the root; without one the hint
				// can never be satisfied through events.
				var shower = HintManager.StaticRoot.GetComponentInChildren<OpenCloseController>();
				if(shower == null)
				{
					return;

				}

				_shower = shower.GetComponent<OpenCloseController>();

				if(_shower != null)
				{
					_shower.OnOpen += ShowerOnOpen;
				}

			}
		}

		public override bool IsSatisfied
		{
			get
			{

				if(Owner == null)
				{
					return base.IsSatisfied;
				}

				var animator = Owner.GetComponentInParent<FloatingSlotAnimator>();

				// Reads the shower found when Owner was assigned; with none there is nothing to open.
				return _shower != null && _shower.IsOpened && animator != null;
			}

			set
			{
				base.IsSatisfied = value;
			}
		}

		private void OwnerOnOnPlacedCallback(MovableObject movableObject)
		{
			CheckForSatisfaction();

		}


		private void ShowerOnOpen(OpenCloseController controller)
		{
			CheckForSatisfaction();

		}


		private void CheckForSatisfaction()
		{

			// Owner is set whenever this runs, because the setter attaches both handlers only for
			// a non-null owner.
			var animator = Owner.GetComponentInParent<FloatingSlotAnimator>();

			if(animator != null && _shower != null && _shower.IsOpened)
			{
				// Both handlers are removed before OnSatisfied so it runs once per owner
				// assignment.
				_shower.OnOpen -= ShowerOnOpen;
				Owner.OnPlacedCallback -= OwnerOnOnPlacedCallback;
				OnSatisfied();
			}
		}
	}

}
