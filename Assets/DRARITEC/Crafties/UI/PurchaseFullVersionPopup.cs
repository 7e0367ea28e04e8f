/*
 * Slides the full-version banner up from below its anchored place on open and back down on Hide,
 * calling the base Hide only once the downward tween has finished.
 */
using System.Collections;
using DRARITEC.Unity.Extensions;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    public class PurchaseFullVersionPopup: Popup
    {
        private TweenPosition _moveTweener;
        private bool _isHiding;
        private int _lowPositionOffsetPanel = 130;

        public override void Awake()
        {
            base.Awake();
            var centerPanel = gameObject.FindChildRecoursively("Center");
            _moveTweener = centerPanel.GetComponent<TweenPosition>();
            _moveTweener.AddOnFinished(TweenComplete);
            var widget = _moveTweener.gameObject.GetComponent<UIWidget>();
            // The offset becomes the widget height and replaces the 130 default; with a height of
            // 130 both anchors drop 130 units and Move tweens the panel from there back up by 130.
            _lowPositionOffsetPanel = widget.height;
            widget.bottomAnchor.absolute -= _lowPositionOffsetPanel;
            widget.topAnchor.absolute -= _lowPositionOffsetPanel;
            StartCoroutine(Move());
        }

        private IEnumerator Move()
        {
            // Waits for the frame end so the anchor shift has moved localPosition before from and
            // to are read.
            yield return new WaitForEndOfFrame();
            _moveTweener.to = _moveTweener.transform.localPosition + new Vector3(0.0f, _lowPositionOffsetPanel);
            _moveTweener.from = _moveTweener.transform.localPosition;
            _moveTweener.PlayForward();
        }

        public override void Hide()
        {
            _isHiding = true;
            _moveTweener.PlayReverse();
        }

        private void TweenComplete()
        {
            if (_isHiding)
            {
                base.Hide();
                _moveTweener.RemoveOnFinished(new EventDelegate(TweenComplete));
            }
        }
    }
}
