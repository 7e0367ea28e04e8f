using UnityEngine;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Moves its object along its path, the points placed in the scene, from the last point back to
    /// the first: Speed units a second, starting _distance along the path; Speed 0 stops it.
    /// </summary>
    public class SplineWalker : MonoBehaviour
    {
        [SerializeField] private Transform[] _points = new Transform[0];
        [SerializeField] private float _distance;

        public float Speed { get; set; }

        /// <summary>
        /// Which way the path goes where the object last moved to.
        /// </summary>
        public Vector3 Direction { get; private set; }

        private void Update()
        {
            if (Speed == 0 || _points.Length < 2)
            {
                return;
            }

            var length = 0f;
            for (var i = 0; i < _points.Length; i++)
            {
                length += Vector3.Distance(_points[i].position, _points[(i + 1) % _points.Length].position);
            }

            _distance = Mathf.Repeat(_distance + Speed * Time.deltaTime, length);
            var left = _distance;
            for (var i = 0; i < _points.Length; i++)
            {
                var from = _points[i].position;
                var to = _points[(i + 1) % _points.Length].position;
                var segment = Vector3.Distance(from, to);
                if (left <= segment || i == _points.Length - 1)
                {
                    Direction = (to - from).normalized;
                    transform.position = Vector3.MoveTowards(from, to, left);
                    return;
                }

                left -= segment;
            }
        }
    }
}
