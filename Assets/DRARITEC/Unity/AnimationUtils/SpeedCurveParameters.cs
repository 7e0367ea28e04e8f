/*
 * Serializable pair of a full state path and the curve whose value becomes Animator.speed while
 * that state plays.
 */
using UnityEngine;

namespace DRARITEC.Unity.AnimationUtils {
    [System.Serializable]
    public class SpeedCurveParameters {
        [SerializeField] public string AnimationName;
        [SerializeField] public AnimationCurve Curve;

        public SpeedCurveParameters()
        { }

        public SpeedCurveParameters(string animationName, AnimationCurve curve) {
            AnimationName = animationName;
            Curve = curve;
        }
    }
}
