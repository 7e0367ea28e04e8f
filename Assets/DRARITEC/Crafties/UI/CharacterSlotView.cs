using DRARITEC.Crafties.Manipulation.Controllers;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Preview, on a character panel icon, of the object a character holds in one of its slots.
    /// </summary>
    public class CharacterSlotView : MonoBehaviour
    {
        public MovableObject Attached { get; private set; }

        public void Init(MovableObject attached)
        {
            Attached = attached;
            NGUITools.SetActive(gameObject, attached != null);
        }
    }
}
