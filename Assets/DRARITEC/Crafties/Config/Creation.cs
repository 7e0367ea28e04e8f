/*
 * An empty class with no members or behaviour.
 */
namespace DRARITEC.Crafties.Config
{
    using DRARITEC.Crafties.Audio;

    public class Creation
    {
    }
}
