using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// The editor's brain on "CharacterEditor": builds the tools, follows the tool, tile and colour
    /// panels, feeds touches to the active tool and keeps the painted character texture.
    /// </summary>
    public class TextureEditor : SceneObject
    {
        /// <summary>
        /// The picture to print or save, with its colours or as an outline; null while there is
        /// nothing to render. The caller destroys it after use.
        /// </summary>
        public Texture2D GetPrintTexture(bool colored)
        {
            return null;
        }
    }
}
