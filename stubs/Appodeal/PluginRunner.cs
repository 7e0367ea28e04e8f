// Not a library type: runs the plug-in stand-ins' later callbacks (Appodeal, Prime31, UniAndroidPermission) as coroutines on a hidden object kept across scene loads.
using System.Collections;
using UnityEngine;

namespace Stubs.Plugins
{
    internal sealed class PluginRunner : MonoBehaviour
    {
        static PluginRunner instance;

        /// <summary>Starts the routine; returns the runner, which is null (Unity-null) once the host resets the scene.</summary>
        internal static PluginRunner Run(IEnumerator routine)
        {
            if (instance == null)
            {
                var go = new GameObject("PluginRunner") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PluginRunner>();
            }
            instance.StartCoroutine(routine);
            return instance;
        }
    }
}
