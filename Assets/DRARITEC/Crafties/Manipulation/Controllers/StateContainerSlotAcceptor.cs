/*
 * Accepts a dropped object only when some StatesContainer on it or its children satisfies one of
 * the configured state names; rejection and forced acceptance need no action.
 */
using System.Linq;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.StatesContainers;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Controllers
{
    public class StateContainerSlotAcceptor : InteractiveObjectController, ISlotAcceptor
    {
        [SerializeField]
        private string[] StateNames;

        public SlotAcceptResult OnSlotAccept(MovableObject otherObject, SlotDropDetector slot)
        {
            StatesContainer[] containers = otherObject.GetComponentsInChildren<StatesContainer>();
            // An object with no containers, or an empty StateNames list, gives DontAccept.
            if (containers.Any(container => StateNames.Any(container.CheckCondition)))
            {
                return SlotAcceptResult.Accept;
            }

            return SlotAcceptResult.DontAccept;
        }

        public void OnSlotRejected(MovableObject otherObject, SlotDropDetector slot)
        {
        }

        public void OnForceAccept(MovableObject otherObject, SlotDropDetector slot)
        {
        }
    }
}
