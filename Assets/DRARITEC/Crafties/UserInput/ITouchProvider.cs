using System.Collections.Generic;

namespace DRARITEC.Crafties.UserInput
{
    /// <summary>
    /// Where the touches of the current frame come from.
    /// </summary>
    public interface ITouchProvider
    {
        IEnumerable<Touch> GetTouches();
    }
}
