namespace DRARITEC.Crafties.Manipulation.Drop
{
    /// <summary>
    /// Where a dragged object was dropped.
    /// </summary>
    public class DropInfo
    {
        public DropTargetType Type;
    }

    public enum DropTargetType
    {
        OutOfScene,
        Scene,
        Slot
    }
}
