// Stands in for the Android framework classes the game calls: android.os.Build.VERSION (SDK_INT from ANDROID_API_LEVEL, default 26),
// BitmapFactory.decodeFile and the support library's PrintHelper, which prints nothing and records each job (host side: PrintHelper.Jobs).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Stubs.JavaSdk
{
    [JavaClass("android.os.Build$VERSION")]
    public static class BuildVersion
    {
        public static int SDK_INT => int.TryParse(Environment.GetEnvironmentVariable("ANDROID_API_LEVEL"), out var level) ? level : 26;
    }

    public sealed class Bitmap
    {
        internal Bitmap(Texture2D pixels) { Pixels = pixels; }
        internal Texture2D Pixels { get; }
    }

    [JavaClass("android.graphics.BitmapFactory")]
    public static class BitmapFactory
    {
        /// <summary>The decoded image, or null when the file is missing or not an image.</summary>
        public static Bitmap decodeFile(string pathName)
        {
            var tex = new Texture2D(1, 1);
            return File.Exists(pathName) && tex.LoadImage(File.ReadAllBytes(pathName)) ? new Bitmap(tex) : null;
        }
    }

    [JavaClass("android.support.v4.print.PrintHelper")]
    public sealed class PrintHelper
    {
        /// <summary>Host side: the jobs sent to the printer, oldest first: the job's name and the picture.</summary>
        public static readonly List<(string Name, Texture2D Picture)> Jobs = new List<(string, Texture2D)>();

        int _scaleMode = 2;

        public PrintHelper(Context context) { }

        public void setScaleMode(int scaleMode) { _scaleMode = scaleMode; }

        public void printBitmap(string jobName, Bitmap bitmap)
        {
            Jobs.Add((jobName, bitmap.Pixels));
            Debug.Log("Print job " + jobName + " (" + bitmap.Pixels.width + "x" + bitmap.Pixels.height + ", scale mode " + _scaleMode + ")");
        }
    }
}
