using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// The character editor's entry on "CharacterEditor": the character being edited and the
    /// TextureEditor beside it.
    /// </summary>
    public class EditorMain : MonoBehaviour
    {
        public string CharName { get; set; }

        public TextureEditor Controller
        {
            get { return GetComponent<TextureEditor>(); }
        }
    }
}
