using System.Collections.Generic;
using System.Linq;
using UnityDI;

namespace DRARITEC.Crafties.UserInput
{
    /// <summary>
    /// Takes the touches of the frame from the touch provider when GameMain polls it, so every
    /// reader sees the same touches during the frame.
    /// </summary>
    public class InputController : IInputController
    {
        private List<Touch> _touches = new List<Touch>();

        [Dependency]
        public ITouchProvider TouchProvider { private get; set; }

        public IEnumerable<Touch> Touches
        {
            get { return _touches; }
        }

        public void Update()
        {
            _touches = TouchProvider.GetTouches().ToList();
        }
    }
}
