/*
 * Reads Build.VERSION.SDK_INT through an AndroidJavaClass, which is disposed before the value is
 * returned.
 */
namespace DRARITEC.Crafties.Extensions
{
    using UnityEngine;

    public static class AndroidExtensions
    {
        public static int GetAndroidApiVersion()
        {
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                return version.GetStatic<int>("SDK_INT");
            }
        }
    }
}
