// Stand-in for UnityDI's SceneObject binding: a MonoBehaviour whose Awake injects its [Dependency] properties.
using UnityEngine;

namespace UnityDI.SceneObjectBinding
{
    public enum LifeCycle { Spawning, Alive, Destroying, Destroyed }

    public class SceneObject : MonoBehaviour
    {
        /// <summary>The container scene objects are built up from; set by the newest SceneObjectBuilder.</summary>
        public static Container Builder { get; set; }

        /// <summary>Where the object is in its spawn/despawn cycle; scene objects start Alive.</summary>
        public LifeCycle LifeCycle { get; set; } = LifeCycle.Alive;

        public virtual void Awake()
        {
            if (Builder == null) throw new ContainerException("SceneObject " + name + " woke before any SceneObjectBuilder existed");
            Builder.BuildUp(this);
        }
    }
}
