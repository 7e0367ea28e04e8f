using DRARITEC.Crafties.Manipulation.Controllers;

namespace DRARITEC.Crafties.Manipulation.Drop
{
    /// <summary>
    /// The owner of a consume slot, which decides whether the held object is consumed now.
    /// </summary>
    public interface IConsumeDecision
    {
        bool NeedToConsume(ConsumeSlotDropDetector slot, MovableObject otherObject);
    }
}
