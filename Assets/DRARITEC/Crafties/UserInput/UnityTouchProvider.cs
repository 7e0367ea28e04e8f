/*
 * Turns the engine's touches into the game's Touch objects, one per finger. A single mouse touch
 * is added only when no finger is down. _lastMousePosition carries over between calls to give the
 * mouse delta, so it is meant to be called once a frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.Crafties.UserInput
{
    /// <summary>
    /// The engine's touches; with none, the pressed left mouse button counts as one touch.
    /// </summary>
    public class UnityTouchProvider : ITouchProvider
    {
        private Vector2 _lastMousePosition;

        public IEnumerable<Touch> GetTouches()
        {
            var touches = new List<Touch>();
            for (var i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                touches.Add(new Touch
                {
                    Position = touch.position,
                    DeltaPosition = touch.deltaPosition,
                    TouchFirstFrame = touch.phase == TouchPhase.Began
                });
            }

            if (touches.Count == 0 && Input.GetMouseButton(0))
            {
                Vector2 position = Input.mousePosition;
                var firstFrame = Input.GetMouseButtonDown(0);
                // A press frame gets zero delta, because _lastMousePosition still holds where the
                // previous drag ended.
                touches.Add(new Touch
                {
                    Position = position,
                    DeltaPosition = firstFrame ? Vector2.zero : position - _lastMousePosition,
                    TouchFirstFrame = firstFrame
                });
                _lastMousePosition = position;
            }

            return touches;
        }
    }
}
