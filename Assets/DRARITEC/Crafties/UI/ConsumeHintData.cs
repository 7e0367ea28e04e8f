/*
 * A hint that is satisfied when the owner's ConsumeSlotDropDetector accepts an object whose
 * current item flags share any flag with ItemTypes. Assigning a non-null Owner moves the Accepted
 * subscription to that owner's slot. The handler unsubscribes itself once the hint is satisfied.
 */
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.StatesContainers;

namespace DRARITEC.Crafties.UI
{
	public class ConsumeHintData : RandomHintData
	{
		public ItemType ItemTypes;
		private ConsumeSlotDropDetector _consumeSlot;

		public string ConcreteConsumableName;

	    public ConsumeHintData()
	    {}

	    public ConsumeHintData(RandomHintData hintData): base(hintData)
	    {
	    }

	    protected virtual void ConsumeSlotOnAccepted(InteractiveDropObject sender, MovableObject acceptedMovableObject)
		{
			if (acceptedMovableObject.ItemCurrentFlags.HasAnyFlag(ItemTypes))
			{
				var opState = acceptedMovableObject.GetComponentInChildren<StatesContainer>();
				if (opState != null && opState.PreviousState != null)
				{
					// These checks apply only when the object has a StatesContainer with a
					// previous state. A hint with Stake rejects objects that came from "Soup". A
					// hint without Drink rejects objects that did not come from "Soup".
					if ((ItemTypes & ItemType.Stake) > 0 && opState.PreviousState.Contains("Soup"))
						return;

					if ((ItemTypes & ItemType.Drink) == 0 && !opState.PreviousState.Contains("Soup"))
						return;
				}

				OnSatisfied();
				sender.Accepted -= ConsumeSlotOnAccepted;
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

				if (base.Owner != null)
				{
					if (_consumeSlot != null)
					{
						// Detaches from the old slot so a previous owner's drops are no longer
						// counted.
						_consumeSlot.Accepted -= ConsumeSlotOnAccepted;	
					}
					_consumeSlot = base.Owner.GetComponentInChildren<ConsumeSlotDropDetector>();
					_consumeSlot.Accepted += ConsumeSlotOnAccepted;
				}
			}
		}

	}
}
