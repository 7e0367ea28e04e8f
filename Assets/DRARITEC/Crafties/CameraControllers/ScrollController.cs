/*
 * Scrolls a camera rig in the XY plane from touch drags with inertia, and also scrolls while a
 * point is held near a screen edge. Scroll turns a touch's movement into a world-space velocity by
 * projecting the old and new screen positions to the same depth. Update applies that velocity each
 * frame and decays it by _attenuation. ScrollOnDragToBorder instead moves the rig directly at a
 * speed taken from an edge curve. Both paths go through MoveCameraAndSetToBounds, which keeps the
 * camera's visible width and the rig position inside _bounds. Start finds the child camera, reads
 * the bounds and computes the frustum width that these moves rely on.
 */
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.UserInput;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Touch = DRARITEC.Crafties.UserInput.Touch;

namespace DRARITEC.Crafties.CameraControllers
{
    public class ScrollController : SceneObject
    {
        private const float VelocityThreshold = .6f;

        private Vector3 _velocity;
        /// <summary>
        /// Default bounds are x from -2 to 2 and y from 1 to 3. They are used only when there is no
        /// SceneConfig.
        /// </summary>
        private Rect _bounds = new Rect(-2, 1, 4, 2);
        private float _frustumWidth;

        [Dependency]
        public CraftiesConfig Config { private get; set; }

        [SerializeField]
        private AnimationCurve _speedOnDragBorder;

        [Dependency]
        public SceneConfig SceneConfig { private get; set; }

        [SerializeField]
        private Vector2 _dragBorderPercent = new Vector2(0.15f, 0.08f);

        [SerializeField]
        private float _attenuation = 0.95f;

        private Camera _camera;

        public bool ThreshHolder
        {
            set { _threshHold = value; }
        }

        /// <summary>
        /// While true, slow drags are zeroed. The first drag above the threshold clears it, and
        /// later slow drags keep their velocity until ThreshHolder sets it back.
        /// </summary>
        private bool _threshHold = true;

        public void Start()
        {
            _camera = gameObject.GetComponentInChildren<Camera>();
            if (_camera == null)
            {
                Debug.LogError("Camera not found! Scroll controller attached to a wrong node! ", this);
            }
            if(SceneConfig != null)
                _bounds = SceneConfig.Bounds;
            else
                Debug.LogWarning("Scene config not found. Using default values!");

            CalcFrustumWidth();
        }

        public void Scroll(Touch touch)
        {
            if (_camera == null)
                return;

            // The touch's previous screen position is its current position minus its delta.
            Ray oldRay = _camera.ScreenPointToRay(touch.Position - touch.DeltaPosition);

            Vector3 oldPoint;
            float distance = Config.MaxSceneDepth;
            RaycastHit hit;
            // A hit collider gives the depth. Otherwise the point is taken at MaxSceneDepth. The
            // new point reuses that distance, so both points lie at the same depth along their
            // rays.
            if (!Physics.Raycast(oldRay, out hit))
            {
                oldPoint = oldRay.GetPoint(Config.MaxSceneDepth);
            }
            else
            {
                oldPoint = hit.point;
                distance = hit.distance;
            }

            Vector3 newPoint = _camera.ScreenPointToRay(touch.Position).GetPoint(distance);

            // Old minus new moves the rig against the finger, so the scene follows the drag.
            Vector3 deltaPos = oldPoint - newPoint;

            // With Time.deltaTime zero (time paused) no velocity can be taken, so the drag is
            // skipped rather than making it infinite or NaN.
            if (Time.deltaTime <= 0)
                return;
            _velocity = (deltaPos)/Time.deltaTime;

            // The threshold is compared with the squared speed, so 0.6 means about 0.77 units per
            // second.
            bool apply = _velocity.sqrMagnitude >= VelocityThreshold;
            if (apply)
            {
                _threshHold = false;
            }

            if (!apply && _threshHold)
            {
                _velocity = Vector3.zero;
            }
        }

        public bool ScrollOnDragToBorder(Vector2 to)
        {
            // Converts the touch position to screen fractions from 0 to 1.
            Vector2 normalized = new Vector2(to.x/Screen.width, to.y/Screen.height);

            Vector2 delta = Vector2.zero;

            if (normalized.x <= _dragBorderPercent.x)
            {
                // t runs from 0 at the screen edge to 1 at the inner border line. For example, on
                // a 1000-pixel-wide screen, x=50 gives 0.05, and with a border of 0.15 that is
                // t≈0.33, so delta.x is -curve(0.33).
                float t = normalized.x/_dragBorderPercent.x;
                delta.x = -_speedOnDragBorder.Evaluate(t);
            }
            else if (normalized.x >= (1 - _dragBorderPercent.x))
            {
                float t = (1 - normalized.x)/_dragBorderPercent.x;
                delta.x = _speedOnDragBorder.Evaluate(t);
            }

            if (normalized.y <= _dragBorderPercent.y)
            {
                float t = normalized.y/_dragBorderPercent.y;
                delta.y = -_speedOnDragBorder.Evaluate(t);
            }
            else if (normalized.y >= 1 - _dragBorderPercent.y)
            {
                float t = (1 - normalized.y)/_dragBorderPercent.y;
                delta.y = _speedOnDragBorder.Evaluate(t);
            }

            if (delta != Vector2.zero)
            {
                // TransformVector turns the local direction into world space. The result is
                // assigned back to a Vector2, so z is dropped.
                delta = gameObject.transform.TransformVector(delta);
                // Scaling by Time.deltaTime makes the curve value a speed per second.
                MoveCameraAndSetToBounds(delta*Time.deltaTime);
                return true;
            }
            return false;
        }

        public void Update()
        {
            Vector3 delta = _velocity*Time.deltaTime;
            // The decay is applied per frame. At 0.95, about 36% of the velocity remains after 20
            // frames.
            _velocity *= _attenuation;

            MoveCameraAndSetToBounds(delta);
        }

        /// <summary>
        /// Takes a Vector2, so a z component passed in from Update is ignored.
        /// </summary>
        private void MoveCameraAndSetToBounds(Vector2 delta)
        {
            float cameraMinX = _camera.transform.position.x - _frustumWidth/2;
            float cameraMaxX = _camera.transform.position.x + _frustumWidth/2;
            // Trims delta so the camera's visible edges stay inside the bounds. For example, with
            // xMin -2, camera x -1 and frustum width 1.6, the left edge is at -1.8, so a delta of
            // -0.5 becomes -0.2.
            if (cameraMinX + delta.x < _bounds.xMin)
            {
                delta.x = _bounds.xMin - cameraMinX;
            }
            if (cameraMaxX + delta.x > _bounds.xMax)
            {
                delta.x = _bounds.xMax - cameraMaxX;
            }

            Vector3 nPos = gameObject.transform.position;
            nPos.x += delta.x;
            nPos.y += delta.y;
            // The rig's own position is also clamped to the bounds, on both x and y.
            nPos.x = Mathf.Clamp(nPos.x, _bounds.xMin, _bounds.xMax);
            nPos.y = Mathf.Clamp(nPos.y, _bounds.yMin, _bounds.yMax);
            gameObject.transform.position = nPos;
        }

        public void OnDrawGizmosSelected()
        {
            DrawBounds();
            DrawFrustum();
        }

        /// <summary>
        /// Measures the visible width on the plane through the rig, perpendicular to the view,
        /// using height = 2·d·tan(fov/2). For example, d=10 and fov 60 give 11.55, which a 16:9
        /// aspect turns into a width of about 20.5.
        /// </summary>
        private void CalcFrustumWidth()
        {
            Vector3 cameraPos = _camera.transform.position;
            Vector3 cameraDir = _camera.transform.TransformVector(Vector3.forward);

            Plane hPlane = new Plane(cameraDir, gameObject.transform.position);
            float distanceH = hPlane.GetDistanceToPoint(cameraPos);
            distanceH = Mathf.Abs(distanceH);

            float frustumHeight = 2.0f*distanceH*Mathf.Tan(_camera.fieldOfView*0.5f*Mathf.Deg2Rad);
            _frustumWidth = frustumHeight*_camera.aspect;
        }

        private void DrawFrustum()
        {
            // Looks the camera up again, because gizmos can be drawn in the editor before Start
            // has set _camera.
            Camera cam = GetComponentInChildren<Camera>();
            Vector3 cameraPos = cam.transform.position;
            Vector3 cameraDir = cam.transform.TransformVector(Vector3.forward);
            Plane hPlane = new Plane(cameraDir, gameObject.transform.position);
            float distanceH = hPlane.GetDistanceToPoint(cameraPos);
            float frustumHeight = 2.0f*distanceH*Mathf.Tan(cam.fieldOfView*0.5f*Mathf.Deg2Rad);
            float frustumWidth = frustumHeight*cam.aspect;

            //draw frustums
            Vector3 left = cameraPos - cameraDir*(distanceH) - new Vector3(frustumWidth/2, 0, 0);
            Vector3 right = cameraPos - cameraDir*(distanceH) + new Vector3(frustumWidth/2, 0, 0);

            Gizmos.color = Color.blue;
            Gizmos.DrawLine(cameraPos, left);
            Gizmos.DrawLine(cameraPos, right);
            Gizmos.DrawLine(left, right);
        }

        private void DrawBounds()
        {
            // The bounds rectangle is drawn at the rig's z.
            float zPos = gameObject.transform.position.z;

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(new Vector3(_bounds.xMin, _bounds.yMin, zPos), new Vector3(_bounds.xMax, _bounds.yMin, zPos));
            Gizmos.DrawLine(new Vector3(_bounds.xMax, _bounds.yMin, zPos), new Vector3(_bounds.xMax, _bounds.yMax, zPos));
            Gizmos.DrawLine(new Vector3(_bounds.xMin, _bounds.yMin, zPos), new Vector3(_bounds.xMin, _bounds.yMax, zPos));
            Gizmos.DrawLine(new Vector3(_bounds.xMin, _bounds.yMax, zPos), new Vector3(_bounds.xMax, _bounds.yMax, zPos));
        }
    }
}
