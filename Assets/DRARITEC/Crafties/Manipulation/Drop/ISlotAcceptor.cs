using DRARITEC.Crafties.Manipulation.Controllers;

namespace DRARITEC.Crafties.Manipulation.Drop
{
    /// <summary>
    /// The owner of a slot, which decides what the slot takes.
    /// </summary>
    public interface ISlotAcceptor
    {
        SlotAcceptResult OnSlotAccept(MovableObject otherObject, SlotDropDetector slot);

        void OnSlotRejected(MovableObject otherObject, SlotDropDetector slot);

        /// <summary>
        /// The object is put in the slot without asking, as when a saved state is restored.
        /// </summary>
        void OnForceAccept(MovableObject otherObject, SlotDropDetector slot);
    }

    /// <summary>
    /// FakeAccept applies the drop's effect without keeping the object in the slot.
    /// </summary>
    public enum SlotAcceptResult
    {
        Accept,
        DontAccept,
        FakeAccept
    }
}
