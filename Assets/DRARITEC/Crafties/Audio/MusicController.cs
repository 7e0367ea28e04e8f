using System.Collections;
using UnityEngine;

namespace DRARITEC.Crafties.Audio
{
    /// <summary>
    /// Plays the looping track of the current scene from Resources "Music/&lt;scene&gt;", and fades it
    /// out and in around sounds that replace it; silent while music is off in AudioSettings.
    /// </summary>
    public class MusicController : MonoBehaviour
    {
        private const string TracksPath = "Music/";
        private const float FadeTime = 1f;

        private readonly AudioSettings _settings = new AudioSettings();
        private AudioSource _source;

        private AudioSource Source
        {
            get
            {
                if (_source == null)
                {
                    _source = gameObject.AddComponent<AudioSource>();
                    _source.loop = true;
                }
                return _source;
            }
        }

        public void SwitchTo(string sceneName)
        {
            Source.Stop();
            Source.clip = Resources.Load<AudioClip>(TracksPath + sceneName);
            Source.volume = 1f;
        }

        public void FadeOut()
        {
            StopAllCoroutines();
            StartCoroutine(Fade(0f));
        }

        public void FadeIn()
        {
            StopAllCoroutines();
            StartCoroutine(Fade(1f));
        }

        private IEnumerator Fade(float volume)
        {
            while (Source.volume != volume)
            {
                Source.volume = Mathf.MoveTowards(Source.volume, volume, Time.deltaTime / FadeTime);
                yield return null;
            }
        }

        /// <summary>
        /// Follows the music switch, which the settings panel may change at any time.
        /// </summary>
        private void Update()
        {
            var play = _settings.IsMusicOn() && Source.clip != null;
            if (play && !Source.isPlaying)
            {
                Source.Play();
            }
            else if (!play && Source.isPlaying)
            {
                Source.Stop();
            }
        }
    }
}
