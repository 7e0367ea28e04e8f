namespace DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects
{
    /// <summary>
    /// What a painted object is: a surface to paint, or the tray that colours a roller.
    /// </summary>
    public enum PaintedObjectEnum
    {
        Surface,
        Roller
    }
}
