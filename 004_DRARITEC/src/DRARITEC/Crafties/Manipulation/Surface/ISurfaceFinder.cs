namespace DRARITEC.Crafties.Manipulation.Surface
{
    /// <summary>
    /// Finds the surface a dropped object is placed on.
    /// </summary>
    public interface ISurfaceFinder
    {
    }
}
