using System;
using System.IO;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    public static class TextureUtils
    {
        /// <summary>
        /// Writes the texture as a new PNG into the device's picture gallery, here the "Gallery"
        /// folder under persistentDataPath; a time stamp keeps earlier pictures.
        /// </summary>
        public static void SaveToGallery(Texture2D texture, string name, string description)
        {
            var folder = Path.Combine(Application.persistentDataPath, "Gallery");
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, string.Format("{0}_{1:yyyyMMdd_HHmmss_fff}.png", name, DateTime.Now));
            File.WriteAllBytes(file, texture.EncodeToPNG());
            Debug.Log(description + ": " + file);
        }
    }
}
