using System;
using UnityEngine;

namespace DRARITEC.Crafties.Audio
{
    /// <summary>
    /// Plays sounds from the Resources folder "Sounds/&lt;Sound&gt;", silent while sound is off in
    /// AudioSettings.
    /// </summary>
    public static class SoundExtensions
    {
        private const string ClipsPath = "Sounds/";
        private const string RootName = "Sounds";

        /// <summary>
        /// Sounds that loop until Stop is called with the transform they were started at.
        /// </summary>
        private static readonly Sound[] Looped = { Sound.FryUp, Sound.ContrabassWork };

        /// <summary>
        /// Plays the sound once, not placed in the scene.
        /// </summary>
        public static void Play(this Sound sound)
        {
            Play(sound, null);
        }

        /// <summary>
        /// Plays the sound at the transform; a looping sound keeps playing until Stop.
        /// </summary>
        public static void Play(this Sound sound, Transform at)
        {
            if (!new AudioSettings().IsSoundOn())
            {
                return;
            }

            var source = GetSource(sound, at, true);
            if (source.clip == null)
            {
                source.clip = Resources.Load<AudioClip>(ClipsPath + sound);
            }
            source.loop = Array.IndexOf(Looped, sound) >= 0;
            source.Play();
        }

        /// <summary>
        /// Stops the sound started at the transform; nothing happens if it was never started there.
        /// </summary>
        public static void Stop(this Sound sound, Transform at)
        {
            var source = GetSource(sound, at, false);
            if (source != null)
            {
                source.Stop();
            }
        }

        /// <summary>
        /// Each sound has its own source: a child of the transform, or of one lasting root object
        /// for sounds not placed in the scene.
        /// </summary>
        private static AudioSource GetSource(Sound sound, Transform at, bool create)
        {
            if (at == null)
            {
                var root = GameObject.Find(RootName);
                if (root == null)
                {
                    root = new GameObject(RootName);
                    UnityEngine.Object.DontDestroyOnLoad(root);
                }
                at = root.transform;
            }

            var name = "Sound." + sound;
            var child = at.Find(name);
            if (child != null)
            {
                return child.GetComponent<AudioSource>();
            }
            if (!create)
            {
                return null;
            }

            var go = new GameObject(name);
            go.transform.SetParent(at, false);
            return go.AddComponent<AudioSource>();
        }
    }
}
