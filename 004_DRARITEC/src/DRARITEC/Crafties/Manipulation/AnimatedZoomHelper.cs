using System;
using DRARITEC.Crafties.Manipulation.Controllers;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Zooms the camera in on a movable object and back out, reporting each step.
    /// </summary>
    public class AnimatedZoomHelper : MonoBehaviour
    {
        public event Action<MovableObject> ZoomInStartedCallback;
        public event Action<MovableObject> ZoomInFinishedCallback;
        public event Action<MovableObject> ZoomOutFinishedCallback;
    }
}
