using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    public enum PanelTweenState
    {
        Closed,
        Open
    }

    /// <summary>
    /// Slides the character panel open and closed and shows or hides its icons to match.
    /// </summary>
    public class CharacterPanelTweener : MonoBehaviour
    {
        [SerializeField]
        private UITweener _tweener;

        public PanelTweenState PanelState { get; private set; }

        public void ToggleState()
        {
            var open = PanelState != PanelTweenState.Open;
            PanelState = open ? PanelTweenState.Open : PanelTweenState.Closed;

            if (_tweener != null)
            {
                if (open)
                {
                    _tweener.PlayForward();
                }
                else
                {
                    _tweener.PlayReverse();
                }
            }

            // Inactive icons are included, since closing the panel deactivates them.
            foreach (var icon in GetComponentsInChildren<CharacterPanelIcon>(true))
            {
                icon.OnPanelOpened(open);
            }
        }
    }
}
