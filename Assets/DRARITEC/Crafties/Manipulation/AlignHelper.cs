using UnityEngine;

namespace DRARITEC.Crafties.Manipulation
{
    /// <summary>
    /// While ApplyAlign is set, keeps its object facing along the path its SplineWalker moves it
    /// on.
    /// </summary>
    public class AlignHelper : MonoBehaviour
    {
        public bool ApplyAlign { get; set; }

        private void LateUpdate()
        {
            var walker = GetComponentInParent<SplineWalker>();
            if (ApplyAlign && walker != null && walker.Direction != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(walker.Direction);
            }
        }
    }
}
