using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// The character editor's entry on "CharacterEditor": the character being edited and the
    /// TextureEditor beside it.
    /// </summary>
    public class EditorMain : MonoBehaviour
    {
        private string _charName;

        /// <summary>
        /// Set by the UI state machine with the character chosen in the carousel; the editor then
        /// paints that character.
        /// </summary>
        public string CharName
        {
            get { return _charName; }
            set
            {
                _charName = value;
                Controller.SetCharacter(value);
            }
        }

        public TextureEditor Controller
        {
            get { return GetComponent<TextureEditor>(); }
        }
    }
}
