using UnityEngine;

namespace DRARITEC.Crafties.UserInput
{
    /// <summary>
    /// One finger on the screen this frame, in screen pixels.
    /// </summary>
    public class Touch
    {
        public Vector2 Position { get; set; }

        /// <summary>
        /// Movement since the previous frame; zero in the first frame.
        /// </summary>
        public Vector2 DeltaPosition { get; set; }

        public bool TouchFirstFrame { get; set; }
    }
}
