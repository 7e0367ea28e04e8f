using DRARITEC.Crafties.Audio;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Base of every popup that UIController stacks under its UI root. Dependencies are injected
    /// in Awake, so a popup instantiated from a prefab is ready when Show is called.
    /// </summary>
    public class Popup : SceneObject
    {
        /// <summary>
        /// False while another popup lies on top of this one in the stack.
        /// </summary>
        public bool IsActived { get; set; }

        /// <summary>
        /// The opening animation is started separately, by StartAnimation.
        /// </summary>
        public virtual void Show()
        {
            IsActived = true;
            Sound.PopupShow.Play();
        }

        /// <summary>
        /// Destroys the popup at once. Popups with a closing animation play it first and call
        /// this when it ends.
        /// </summary>
        public virtual void Hide()
        {
            IsActived = false;
            Destroy(gameObject);
        }

        public virtual void OnBackPressed()
        {
        }

        /// <summary>
        /// Plays the popup's first tween forward; FinishAnimation plays it back.
        /// </summary>
        public void StartAnimation()
        {
            var tweener = GetComponentInChildren<UITweener>();
            if (tweener != null)
            {
                tweener.PlayForward();
            }
        }

        public void FinishAnimation()
        {
            var tweener = GetComponentInChildren<UITweener>();
            if (tweener != null)
            {
                tweener.PlayReverse();
            }
        }
    }
}
