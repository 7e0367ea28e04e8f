using UnityEngine;

namespace DRARITEC.Crafties.Animation
{
    /// <summary>
    /// The character that is either a cat or a hare; the form decides what it wants to eat.
    /// </summary>
    public class CatoHareCharAnimationController : HandLessCharAnimationController
    {
        public enum CatohareStates
        {
            Cat,
            Hare
        }

        [SerializeField]
        private CatohareStates _currentCatohareState;

        public CatohareStates CurrentCatohareState
        {
            get { return _currentCatohareState; }
        }
    }
}
