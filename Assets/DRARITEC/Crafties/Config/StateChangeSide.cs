namespace DRARITEC.Crafties.Config
{
    /// <summary>
    /// Which item's state goes From to To: First is the item the config entry belongs to, Second
    /// the other one.
    /// </summary>
    public enum StateChangeSide
    {
        First,
        Second,
        Both
    }
}
