using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.Manipulation.Controllers;
using UnityEngine;

namespace DRARITEC.Crafties.Manipulation.Surface
{
    /// <summary>
    /// A surface is any collider except the object's own ones and drop targets (slots, the "Put"
    /// places of items).
    /// </summary>
    public class SurfaceFinder : ISurfaceFinder
    {
        public bool FindSurface(Ray ray, MovableObject movableObject, out Vector3 point)
        {
            var hits = Hits(ray, movableObject)
                .Where(h => h.collider.GetComponent<InteractiveDropObject>() == null)
                .ToArray();
            point = hits.Length > 0 ? hits[0].point : Vector3.zero;
            return hits.Length > 0;
        }

        /// <summary>
        /// The ray's hits, nearest first, without the object's own colliders.
        /// </summary>
        public static IEnumerable<RaycastHit> Hits(Ray ray, MovableObject movableObject)
        {
            return Physics.RaycastAll(ray)
                .Where(h => !h.transform.IsChildOf(movableObject.transform))
                .OrderBy(h => h.distance);
        }
    }
}
