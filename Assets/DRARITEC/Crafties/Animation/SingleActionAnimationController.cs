using UnityEngine;

namespace DRARITEC.Crafties.Animation
{
    /// <summary>
    /// An object with one animation that is either playing or stopped (a train wagon's wheels).
    /// </summary>
    public class SingleActionAnimationController : MonoBehaviour
    {
        private const string PlayParameter = "Play";

        public void Play()
        {
            GetComponentInChildren<Animator>().SetBool(PlayParameter, true);
        }

        public void Stop()
        {
            GetComponentInChildren<Animator>().SetBool(PlayParameter, false);
        }
    }
}
