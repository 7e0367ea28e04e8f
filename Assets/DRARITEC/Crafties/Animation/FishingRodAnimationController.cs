using UnityEngine;

namespace DRARITEC.Crafties.Animation
{
    /// <summary>
    /// The fishing rod's animator: cast while fishing, bent while a fish is on the line.
    /// </summary>
    public class FishingRodAnimationController : MonoBehaviour
    {
        public void SetFishing(bool fishing)
        {
            GetComponentInChildren<Animator>().SetBool("Fishing", fishing);
        }

        public void SetFishReady(bool ready)
        {
            GetComponentInChildren<Animator>().SetBool("FishReady", ready);
        }
    }
}
