// Stand-in for Prime31 Etcetera's Android album chooser: it answers on the next frame with the file the host set (HostPickedFile), or cancels when none is set.
using System;
using System.Collections;
using System.IO;
using Stubs.Plugins;
using UnityEngine;

namespace Prime31
{
    public static class EtceteraAndroid
    {
        /// <summary>Host side: the image file the user picks in the album; null: the user cancels.</summary>
        public static string HostPickedFile { get; set; }

        public static void promptForPictureFromAlbum(string name)
        {
            PluginRunner.Run(Answer(HostPickedFile));
        }

        /// <summary>The decoded image, or null when the file is missing or not an image.</summary>
        public static Texture2D textureFromFileAtPath(string filePath)
        {
            if (!File.Exists(filePath)) return null;
            var tex = new Texture2D(1, 1);
            return tex.LoadImage(File.ReadAllBytes(filePath)) ? tex : null;
        }

        static IEnumerator Answer(string file)
        {
            yield return null;
            if (file == null) EtceteraAndroidManager.RaiseCancelled();
            else EtceteraAndroidManager.RaiseSucceeded(file);
        }
    }

    public static class EtceteraAndroidManager
    {
        public static event Action<string> albumChooserSucceededEvent;
        public static event Action albumChooserCancelledEvent;

        internal static void RaiseSucceeded(string path) { albumChooserSucceededEvent?.Invoke(path); }
        internal static void RaiseCancelled() { albumChooserCancelledEvent?.Invoke(); }
    }
}
