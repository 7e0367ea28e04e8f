namespace DRARITEC.Crafties.Config
{
    /// <summary>
    /// Which of the two interacting items remain after an interaction; First is the item the
    /// config entry belongs to, Second the other one.
    /// </summary>
    public enum InteractionKeepStatus
    {
        DestroyBoth,
        KeepFirst,
        KeepSecond,
        KeepBoth
    }
}
