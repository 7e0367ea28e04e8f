using UnityEngine;

namespace DRARITEC.Unity
{
    /// <summary>
    /// Material built from a stored shader and a compacted texture (<see cref="CompactTexture" />).
    /// </summary>
    public class CompactMaterial : CompactTexture
    {
        /// <summary>
        /// Serialized field, which the Shader property reads and writes directly.
        /// </summary>
        [SerializeField] private Shader _shader;

        public Shader Shader
        {
            get { return _shader;  }
            set { _shader = value; }
        }

        /// <summary>
        /// Creates a new material with the stored shader and the loaded texture as its main texture.
        /// </summary>
        /// <returns>New material with given setup</returns>
        public Material LoadMaterial()
        {
            // Materials from separate calls are independent, so editing one leaves the others
            // unchanged.
            return new Material(_shader)
            {
                mainTexture = LoadTexture()
            };
        }
    }
}
