/*
 * Shows a banner texture under the scene's UIRoot and reports clicks through two events:
 * BannerClicked for clicks on the image, CloseClicked for the close button. Hide plays the move
 * and fade tweens in reverse, and the object destroys itself when the move tween finishes. Show
 * must run before Hide, because Hide uses the tweeners that Show looks up.
 */
using System;
using DRARITEC.Unity.Extensions;
using QuaroLor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.Crafties.Banner
{
    public class NGUIBannerView : MonoBehaviour, IBannerView
    {
        UITweener _moveTweener;
        UITweener _alphaTweener;
        bool _isHiding;

        [SerializeField]
        UITexture _texture;
        [SerializeField]
        UIButton _button;
        [SerializeField]
        bool _hideImmediately;

        public event Action BannerClicked;
        public event Action CloseClicked;

        public void Show(Texture2D texture)
        {
            // Falls back to a child lookup when nothing is serialized. If none is found, Show logs
            // an error and returns before anything is wired.
            if (_texture == null)
            {
                _texture = GetComponentInChildren<UITexture>();
                if (_texture == null)
                {
                    Debug.LogError("UITexture not found!");
                    return;
                }
            }

            if (_button == null)
            {
                _button = GetComponentInChildren<UIButton>();
                if (_button == null)
                {
                    Debug.LogError("UIButton not found!");
                    return;
                }
            }

            _texture.mainTexture = texture;
            _texture.GetComponent<UIButton>().onClick.Add(new EventDelegate(OnBannerClicked));
            _button.onClick.Add(new EventDelegate(OnCloseClicked));
            var root = FindObjectOfType<UIRoot>();
            // Reparents the banner under the UIRoot, resets its local transform and copies the
            // root's layer, so it sits at the root's origin on the same layer as the rest of the
            // UI.
            transform.parent = root.transform;
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            gameObject.layer = root.gameObject.layer;
            _moveTweener = gameObject.FindChildRecoursively("Center").GetComponent<UITweener>();
            _alphaTweener = gameObject.FindChildRecoursively("Fade").GetComponent<UITweener>();
            // The finish callback also fires when the forward show tween ends, so TweenComplete
            // destroys the banner only while hiding.
            _moveTweener.AddOnFinished(TweenComplete);
        }

        private void OnCloseClicked()
        {
            // Copying the handler to a local avoids a null call if the last subscriber leaves
            // between the check and the invoke.
            var tempHandler = CloseClicked;
            if (tempHandler != null)
            {
                tempHandler.Invoke();
            }
        }

        private void OnBannerClicked()
        {
            var tempHandler = BannerClicked;
            if (tempHandler != null)
            {
                tempHandler.Invoke();
            }
        }

        void TweenComplete()
        {
            if (_isHiding)
            {
                Object.Destroy(gameObject);
            }
        }

        public void Hide()
        {
            // Repeated Hide calls return here instead of restarting the reverse tweens.
            if (_isHiding)
                return;
            _isHiding = true;
            _moveTweener.PlayReverse();
            _alphaTweener.PlayReverse();
        }

        protected bool IsHiding()
        {
            return _isHiding;
        }
    }
}
