/*
 * Lets left and right buttons move a centered scroll view by one child, asking the centering
 * component to center on the neighbor on that side.
 */
using UnityEngine;

namespace CharEditor
{
    public class ButtonScrollView : MonoBehaviour
    {
        public UICenterOnChild _scrollViewGrid;
        public UIScrollView _scrollView;

        public void ScrollToLeftClick()
        {
            _scrollViewGrid.CenterOnNearby(UICenterOnChild.Side.Left);
        }

        public void ScrollToRightClick()
        {
            _scrollViewGrid.CenterOnNearby(UICenterOnChild.Side.Right);
        }

    }
}
