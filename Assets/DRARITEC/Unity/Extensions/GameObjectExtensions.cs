using UnityEngine;

namespace DRARITEC.Unity.Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// Direct child of that name, or null.
        /// </summary>
        public static GameObject FindChild(this GameObject gameObject, string name)
        {
            var child = gameObject.transform.Find(name);
            return child != null ? child.gameObject : null;
        }

        /// <summary>
        /// Descendant of that name at any depth, searched depth-first, or null.
        /// </summary>
        public static GameObject FindChildRecoursively(this GameObject gameObject, string name)
        {
            foreach (Transform child in gameObject.transform)
            {
                if (child.name == name)
                {
                    return child.gameObject;
                }

                var found = child.gameObject.FindChildRecoursively(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
