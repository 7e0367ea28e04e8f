namespace DRARITEC.Crafties.Manipulation.Surface
{
    public class SurfaceFinder : ISurfaceFinder
    {
    }
}
