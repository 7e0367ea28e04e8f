/*
 * Tilts the object from the device gyroscope while keeping it aimed at a fixed target point, which
 * lies TargetDistance ahead of where it started. Start records the starting rotation and the
 * target. Each LateUpdate smooths the gyro attitude, takes its change since the previous frame,
 * flattens that change's forward direction, and applies it to the current rotation. If the result
 * stays within _maxAngle of the start, the rotation is levelled, its starting pitch is restored,
 * and the object is moved so it faces the target from TargetDistance away. The object needs a
 * parent transform, because positions are computed in the parent's space.
 */
using DRARITEC.Unity.Extensions;
using UnityEngine;

namespace DRARITEC.CameraTools
{
    public class ParallaxController : MonoBehaviour
    {
        [SerializeField]
        float _maxAngle = 10.0f;
        [SerializeField]
        float _targetDistance = 1.0f;
        [SerializeField]
        bool _showGui = false;

        /// <summary>
        /// Stays false until the gyro first returns a non-zero attitude.
        /// </summary>
        bool _inited = false;
        Quaternion _prev;
        Quaternion _start;
        Vector3 _target;
        Quaternion _currentAttitude;

        public float MaxAngle
        {
            get { return _maxAngle; }
            set { _maxAngle = value; }
        }

        public bool ShowGui
        {
            get { return _showGui; }
            set { _showGui = value; }
        }

        public float TargetDistance
        {
            get { return _targetDistance; }
            set
            {
                // The target is recomputed from the current position and forward, not from the
                // starting pose.
                _targetDistance = value;
                UpdateTargetPos();
            }
        }

        public void Start()
        {
            _start = transform.localRotation;
            UpdateTargetPos();
        }

        public void OnEnable()
        {
            Input.gyro.enabled = true;
        }

        public void OnDisable()
        {
            Input.gyro.enabled = false;
        }

        public void LateUpdate()
        {
            Quaternion attitude = GetGyroAttitude();
            // A quaternion's dot product with itself is its squared length, so initialization
            // waits for the first non-zero reading before seeding _prev and the smoothed attitude.
            if (!_inited && Quaternion.Dot(attitude, attitude) > 0)
            {
                _prev = attitude;
                _currentAttitude = attitude;
                _inited = true;
            }

            if (_inited)
            {
                // Moves 60% of the way toward the new reading each frame, which damps sensor
                // jitter.
                _currentAttitude = Quaternion.Slerp(_currentAttitude, attitude, 0.6f);

                Quaternion delta = GetGyroDeltaQuaternion(_currentAttitude);
                Quaternion lockY = CreateLockYQuaternion(delta);

                Quaternion rotation = GetCameraRotation(delta, lockY);

                float angle = Quaternion.Angle(_start, rotation);

                // If the rotation would pass _maxAngle, the frame is dropped and the transform
                // keeps its last pose.
                if (angle < _maxAngle)
                {
                    transform.localRotation = FixPitch(FixUpVector(rotation));
                    // Backs the object off from the target along its forward direction, converted
                    // into parent space to match localPosition, so it stays TargetDistance from
                    // the target.
                    transform.localPosition = _target - transform.parent.InverseTransformDirection(transform.forward) * TargetDistance;
                }
            }

            // This runs every frame, including rejected ones, so the next delta covers only the
            // motion since this frame.
            _prev = _currentAttitude;
        }

        public void OnDrawGizmosSelected()
        {
            //draw target
            Gizmos.color = Color.red;
            Gizmos.DrawLine(_target + Vector3.right * 0.6f, _target + Vector3.left * 0.6f);
            Gizmos.DrawLine(_target + Vector3.up * 0.6f, _target + Vector3.down * 0.6f);
            Gizmos.DrawLine(_target + Vector3.forward * 0.6f, _target + Vector3.back * 0.6f);

        }

        private Quaternion GetCameraRotation(Quaternion delta, Quaternion lockY)
        {
            return transform.localRotation * delta * lockY;
        }

        /// <summary>
        /// Keeps the forward direction but forces world up, which removes roll.
        /// </summary>
        static Quaternion FixUpVector(Quaternion quat)
        {
            Vector3 normal = quat * Vector3.forward;
            return Quaternion.LookRotation(normal, Vector3.up);
        }

        /// <summary>
        /// Replaces the pitch with the starting pitch. After FixUpVector has removed roll, tilting
        /// the device effectively changes only yaw.
        /// </summary>
        Quaternion FixPitch(Quaternion quat)
        {
            float startPitch = _start.eulerAngles.x;
            Vector3 euler = quat.eulerAngles;
            euler.x = startPitch;
            return Quaternion.Euler(euler);
        }

        private Quaternion GetGyroDeltaQuaternion(Quaternion attitude)
        {
            // The rotation that takes the previous smoothed attitude to the current one.
            return Quaternion.Inverse(_prev) * attitude;
        }

        private Quaternion CreateLockYQuaternion(Quaternion q)
        {
            //from http://answers.unity3d.com/questions/786776/how-do-i-get-the-best-quad-to-face-the-main-camera.html
            //direction camera is facing
            Vector3 orgForward = q * Vector3.forward;

            Vector3 newForward = orgForward;
            newForward.y = 0;

            return Quaternion.FromToRotation(orgForward, newForward);
        }

        Quaternion GetGyroAttitude()
        {
            return ConvertRotation(Input.gyro.attitude);
        }

        private static Quaternion ConvertRotation(Quaternion q)
        {
            // Negating z and w flips handedness, from the gyroscope's right-handed attitude to
            // Unity's left-handed frame.
            return new Quaternion(q.x, q.y, -q.z, -q.w);
        }

        private void UpdateTargetPos()
        {
            _target = transform.localPosition + transform.parent.InverseTransformDirection(transform.forward) * TargetDistance;
        }
    }
}
