using UnityEngine;

namespace DRARITEC.Unity
{
    /// <summary>
    /// Texture stored compacted as the bytes of its image file (PNG or JPG).
    /// </summary>
    public class CompactTexture : ScriptableObject
    {
        [SerializeField] private byte[] _imageData;

        /// <summary>
        /// Decodes a new texture on each call.
        /// </summary>
        public Texture LoadTexture()
        {
            var texture = new Texture2D(2, 2);
            texture.LoadImage(_imageData);
            return texture;
        }
    }
}
