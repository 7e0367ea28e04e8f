namespace DRARITEC.Crafties.Manipulation.Drop
{
    /// <summary>
    /// How an object comes into a slot.
    /// </summary>
    public class AcceptInfo
    {
        public AcceptType AcceptType;
    }

    /// <summary>
    /// UserAccept: the player dropped it; CodeAccept: the game moved it; ForceAccept: a saved state
    /// put it back.
    /// </summary>
    public enum AcceptType
    {
        UserAccept,
        CodeAccept,
        ForceAccept
    }
}
