using UnityEngine;

namespace DRARITEC.Crafties.Audio
{
    /// <summary>
    /// Plays Sound when its NGUI button is clicked.
    /// </summary>
    public class TapSound : MonoBehaviour
    {
        public Sound Sound;

        private void OnClick()
        {
            Sound.Play();
        }
    }
}
