// Stand-in for Unity's AudioSource and AudioClip: no sound output; play state and time kept, started clips recorded in EngineHost.PlayedClips.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        int samples, frequency;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool mute { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { if (clip == null) return; time = 0f; isPlaying = true; Record(clip); }
        public void Stop() { isPlaying = false; time = 0f; }
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Record(clip);

        static void Record(AudioClip clip) { if (clip != null) EngineHost.PlayedClips.Add(clip.name); }

        /// <summary>A clip that is not looping stops at its end; a looping one plays until stopped.</summary>
        internal void Advance(float dt)
        {
            if (!isPlaying) return;
            time += dt;
            var end = clip == null ? 0f : clip.length;
            if (time >= end) { if (!loop) Stop(); else if (end > 0f) time %= end; }
        }
    }
}
