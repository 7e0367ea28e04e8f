namespace DRARITEC.Crafties.Manipulation.Interfaces
{
    /// <summary>
    /// Food that is cooked or not yet.
    /// </summary>
    public interface ICooked
    {
        bool IsCooked { get; }
    }
}
