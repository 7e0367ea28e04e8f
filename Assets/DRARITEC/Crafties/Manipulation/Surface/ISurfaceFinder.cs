using DRARITEC.Crafties.Manipulation.Controllers;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Surface
{
    /// <summary>
    /// Finds the surface a dropped object is placed on.
    /// </summary>
    public interface ISurfaceFinder
    {
        /// <summary>
        /// The nearest point along the ray on something the object can stand on; false when there
        /// is none.
        /// </summary>
        bool FindSurface(Ray ray, MovableObject movableObject, out Vector3 point);
    }
}
