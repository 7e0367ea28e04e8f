using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Full-screen cover that fades in and out with the first tween in its children. Without a
    /// tween a fade completes at once.
    /// </summary>
    public class Fader : MonoBehaviour
    {
        public enum FaderStates
        {
            FadedOut,
            FadingIn,
            FadedIn,
            FadingOut
        }

        /// <summary>
        /// Identifies the fader for UIController.ShowFader; 2 is the "busy" overlay.
        /// </summary>
        public int Id;

        private UITweener _tweener;

        public FaderStates CurrentState { get; private set; }

        public bool FadeComplete
        {
            get { return CurrentState == FaderStates.FadedIn || CurrentState == FaderStates.FadedOut; }
        }

        public void FadeIn()
        {
            Fade(FaderStates.FadingIn);
        }

        public void FadeOut()
        {
            Fade(FaderStates.FadingOut);
        }

        private void Fade(FaderStates state)
        {
            CurrentState = state;
            if (_tweener == null)
            {
                _tweener = GetComponentInChildren<UITweener>();
                if (_tweener == null)
                {
                    OnFadeFinished();
                    return;
                }
                _tweener.AddOnFinished(OnFadeFinished);
            }

            if (state == FaderStates.FadingIn)
            {
                _tweener.PlayForward();
            }
            else
            {
                _tweener.PlayReverse();
            }
        }

        private void OnFadeFinished()
        {
            CurrentState = CurrentState == FaderStates.FadingIn ? FaderStates.FadedIn : FaderStates.FadedOut;
        }
    }
}
