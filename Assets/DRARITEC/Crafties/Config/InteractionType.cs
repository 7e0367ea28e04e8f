namespace DRARITEC.Crafties.Config
{
    /// <summary>
    /// What two items do when one is dropped on the other: nothing, or create the result objects.
    /// </summary>
    public enum InteractionType
    {
        None,
        Create
    }
}
