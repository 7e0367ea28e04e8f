using UnityEngine;

namespace DRARITEC.Unity
{
    public static class PrefabExtensions
    {
        /// <summary>
        /// Instantiates the prefab and gives the copy the prefab's own name, without "(Clone)", so
        /// objects can still be found by name.
        /// </summary>
        public static T InstantiatePrefab<T>(this T prefab) where T : Component
        {
            var instance = Object.Instantiate(prefab);
            instance.name = prefab.name;
            return instance;
        }

        public static GameObject InstantiatePrefab(this GameObject prefab)
        {
            var instance = Object.Instantiate(prefab);
            instance.name = prefab.name;
            return instance;
        }
    }
}
