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
            _zoomed = movableObject;
            _zoomOutPosition = transform.position;
            if (ZoomInStartedCallback != null)
            {
                ZoomInStartedCallback(movableObject);
            }
            var target = movableObject.transform.position - transform.forward * Config.ClosestObjectDistance;
            transform.DOMove(target, _zoomTime).OnComplete(() =>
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
            transform.DOMove(_zoomOutPosition, _zoomTime).OnComplete(() =>
            {
                if (ZoomOutFinishedCallback != null)
                {
                    ZoomOutFinishedCallback(movableObject);
                }
            });
        }
    }
}
