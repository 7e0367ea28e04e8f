using UnityEngine;

namespace DRARITEC.Unity.Extensions
{
    public static class VectorExtensions
    {
        /// <summary>
        /// Copy of the vector with x replaced.
        /// </summary>
        public static Vector3 SetX(this Vector3 vector, float x)
        {
            return new Vector3(x, vector.y, vector.z);
        }
    }
}
