using System.IO;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    public static class PrintImage
    {
        private const int ScaleModeFit = 1;

        /// <summary>
        /// Hands the picture to the device's printing under the job name: Android's print helper
        /// prints it as a bitmap read from a PNG in the cache, fitted to the page.
        /// </summary>
        public static void Print(string name, Texture2D texture)
        {
            var file = Path.Combine(Application.temporaryCachePath, "print.png");
            File.WriteAllBytes(file, texture.EncodeToPNG());
            using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
            using (var bitmapFactory = new AndroidJavaClass("android.graphics.BitmapFactory"))
            using (var bitmap = bitmapFactory.CallStatic<AndroidJavaObject>("decodeFile", file))
            using (var printHelper = new AndroidJavaObject("android.support.v4.print.PrintHelper", activity))
            {
                printHelper.Call("setScaleMode", ScaleModeFit);
                printHelper.Call("printBitmap", name, bitmap);
            }
            Debug.Log("Print " + name + " (" + texture.width + "x" + texture.height + ")");
        }
    }
}
