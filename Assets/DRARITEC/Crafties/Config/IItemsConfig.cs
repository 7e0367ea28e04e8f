namespace DRARITEC.Crafties.Config
{
    /// <summary>
    /// The items' config, keyed by item id (the prefab name).
    /// </summary>
    public interface IItemsConfig
    {
        ItemInfo GetItemInfo(string itemId);

        /// <summary>
        /// True if some item lists itemId as the other party of an interaction.
        /// </summary>
        bool IsItemUsingAsSubject(string itemId);
    }
}
