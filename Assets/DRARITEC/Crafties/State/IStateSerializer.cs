using System.Collections.Generic;

namespace DRARITEC.Crafties.State
{
    /// <summary>
    /// Saves and restores the state of the gameplay scenes, one saved state per scene.
    /// </summary>
    public interface IStateSerializer
    {
        void Init(List<string> gameplayScenes);

        void Save(string scene);

        void Load(string scene);

        /// <summary>
        /// Forgets the saved state of every gameplay scene.
        /// </summary>
        void Reset();
    }
}
