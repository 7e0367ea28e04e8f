/*
 * An interactive object with no behaviour beyond the base InteractiveObjectController.
 */
namespace DRARITEC.Crafties.Manipulation.Controllers
{
    public class StaticObject : InteractiveObjectController
    {
    }
}
