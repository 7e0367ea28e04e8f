// Stand-in for Unity's UnityEngine.SceneManagement: scenes are loaded by EngineHost.LoadScene (builders the host registered) at the end of the frame.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(EngineHost.ActiveScene);

        /// <summary>The scene replaces the current one at the end of this frame; the operation is then done.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            EngineHost.AddOperation(() => true, () => { EngineHost.LoadScene(sceneName); op.Complete(); });
            return op;
        }
    }
}
