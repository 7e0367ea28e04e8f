using System;
using DG.Tweening;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation.Controllers;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Zooms the camera in on a movable object, to Config.ClosestObjectDistance in front of it,
    /// and back out, reporting each step.
    /// </summary>
    public class AnimatedZoomHelper : SceneObject
    {
        [SerializeField]
        private float _zoomTime = 0.5f;

        private Vector3 _zoomOutPosition;
        private MovableObject _zoomed;
        private Tweener _tween;

        [Dependency]
        public CraftiesConfig Config { private get; set; }

        public event Action<MovableObject> ZoomInStartedCallback;
        public event Action<MovableObject> ZoomInFinishedCallback;
        public event Action<MovableObject> ZoomOutFinishedCallback;

        public bool IsZoomedIn
        {
            get { return _zoomed != null; }
        }

        public void ZoomIn(MovableObject movableObject)
        {
            // The camera's resting place is kept only while it is neither zoomed nor on its way back.
            if (_zoomed == null && (_tween == null || _tween.IsComplete()))
            {
                _zoomOutPosition = transform.position;
            }
            _zoomed = movableObject;
            if (ZoomInStartedCallback != null)
            {
                ZoomInStartedCallback(movableObject);
            }
            var target = movableObject.transform.position - transform.forward * Config.ClosestObjectDistance;
            Move(target).OnComplete(() =>
            {
                if (ZoomInFinishedCallback != null)
                {
                    ZoomInFinishedCallback(movableObject);
                }
            });
        }

        public void ZoomOut()
        {
            var movableObject = _zoomed;
            _zoomed = null;
            Move(_zoomOutPosition).OnComplete(() =>
            {
                if (ZoomOutFinishedCallback != null)
                {
                    ZoomOutFinishedCallback(movableObject);
                }
            });
        }

        /// <summary>
        /// Stops the running zoom, so its finished callback never fires, and starts the new one.
        /// </summary>
        private Tweener Move(Vector3 target)
        {
            if (_tween != null)
            {
                _tween.Kill();
            }
            return _tween = transform.DOMove(target, _zoomTime);
        }
    }
}
