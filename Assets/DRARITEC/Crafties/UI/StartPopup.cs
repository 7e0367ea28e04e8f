/*
 * Fakes a loading bar by filling it over LoadingEmulationTime, advancing by Time.fixedDeltaTime
 * once per frame instead of by real time; with the default 2.0 and a fixed step of 0.02 it fills
 * in 100 frames and ends at exactly 1.
 */
using UnityEngine;
using System.Collections;

namespace DRARITEC.Crafties.UI
{
    public class StartPopup : Popup
    {
        private float _time;

        [SerializeField]
        private float LoadingEmulationTime = 2.0f;

        [SerializeField]
        private UIProgressBar _progressBar;

        public void EmulatedLoading()
        {
            _time = 0;
            StartCoroutine(Progress());
        }

        public IEnumerator Progress()
        {
            while(_time < LoadingEmulationTime)
            {  
                _progressBar.value = _time / LoadingEmulationTime;
                yield return new WaitForEndOfFrame(); 
                _time += Time.fixedDeltaTime;
            }
            _progressBar.value = 1;
        }
    }
}
