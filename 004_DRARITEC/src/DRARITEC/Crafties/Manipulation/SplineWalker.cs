using UnityEngine;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// Moves its object along a spline; Speed 0 stops it.
    /// </summary>
    public class SplineWalker : MonoBehaviour
    {
        public float Speed { get; set; }
    }
}
