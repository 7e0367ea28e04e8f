namespace DRARITEC.Crafties.Config
{
    /// <summary>
    /// Which of the two items remain after a state change; a state change keeps both unless the
    /// config says otherwise.
    /// </summary>
    public enum StateChangeKeepStatus
    {
        KeepBoth,
        KeepFirst,
        KeepSecond,
        DestroyBoth
    }
}
