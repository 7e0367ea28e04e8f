using UnityEngine;

namespace DRARITEC.Crafties.Audio
{
    /// <summary>
    /// The music and sound switches of the settings panel, kept in PlayerPrefs; both are on until
    /// turned off.
    /// </summary>
    public class AudioSettings
    {
        private const string MusicKey = "MusicOn";
        private const string SoundKey = "SoundOn";

        public bool IsMusicOn()
        {
            return PlayerPrefs.GetInt(MusicKey, 1) == 1;
        }

        public bool IsSoundOn()
        {
            return PlayerPrefs.GetInt(SoundKey, 1) == 1;
        }

        public void ChangeMusicSettings(bool on)
        {
            PlayerPrefs.SetInt(MusicKey, on ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void ChangeSoundSetting(bool on)
        {
            PlayerPrefs.SetInt(SoundKey, on ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
