namespace DRARITEC.Crafties.Config
{
    using System;

    /// <summary>
    /// What an item is, as flags; an item may be several at once. Read from the item's config and
    /// changed at run time (a toaster makes its item Food).
    /// </summary>
    [Flags]
    public enum ItemType
    {
        None = 0,
        Food = 1,
        LiquidContainer = 2,
        Drink = 4,
        Stake = 8
    }
}
