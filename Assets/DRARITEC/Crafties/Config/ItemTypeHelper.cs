/*
 * HasFlag requires all bits of flag, HasAnyFlag only one; a zero flag passes HasFlag and fails
 * HasAnyFlag.
 */
namespace DRARITEC.Crafties.Config
{
    public static class ItemTypeHelper
    {
        public static bool HasFlag(this ItemType keys, ItemType flag)
        {
            return (keys & flag) == flag;
        }

        public static bool HasAnyFlag(this ItemType keys, ItemType flag)
        {
            return (keys & flag) != 0;
        }
    }
}
