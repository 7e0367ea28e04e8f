using System.Collections.Generic;

namespace DRARITEC.Crafties.UserInput
{
    /// <summary>
    /// The touches of the current frame, read once a frame by Update.
    /// </summary>
    public interface IInputController
    {
        IEnumerable<Touch> Touches { get; }

        void Update();
    }
}
