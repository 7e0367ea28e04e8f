namespace DRARITEC.Crafties.Statistics
{
    /// <summary>
    /// The analytics category an event is filed under.
    /// </summary>
    public enum Category
    {
        UI,
        Hints,
        Items,
        Banners,
        Editor,
        Characters,
        InApp
    }
}
