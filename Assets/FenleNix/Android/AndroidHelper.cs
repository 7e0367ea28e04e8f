/*
 * Converts values crossing Unity's JNI bridge: Java dates become UTC DateTime values, Java object
 * arrays become lists through a caller-supplied converter, and Java enum constants map to and from
 * C# enums by name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace FenleNix.Android
{
    static class AndroidHelper
    {
        #region Public

        public static DateTime ConvertDateTime(AndroidJavaObject o)
        {
            String gmt = o.Call<String>("toGMTString");
            // The date goes through its GMT text, parsed with the invariant culture and adjusted
            // to UTC.
            return DateTime.Parse(gmt, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        public static List<T> ConvertArray<T> (AndroidJavaObject androidArray, Func<AndroidJavaObject, T> converter) 
        {
            AndroidJavaObject[] array = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(androidArray.GetRawObject());
            List<T> result = new List<T> (array.Length);
            foreach (AndroidJavaObject p in array) 
            {
                T item = converter(p);
                result.Add(item);
            }
            return result;
        }

        public static T FromAndroidEnum<T>(AndroidJavaObject obj) where T : struct
        {
            String name = obj.Call<String>("toString");
            // Parsing ignores case, so "PURCHASED" matches a member named Purchased; an unknown
            // name throws.
            return (T)Enum.Parse(typeof(T), name, true);
        }

        public static AndroidJavaObject ToAndroidEnum<T>(String javatype, T value) where T : struct
        {
            AndroidJavaClass cls = new AndroidJavaClass(javatype);
            return ToAndroidEnum(cls, value);
        }

        public static AndroidJavaObject ToAndroidEnum<T>(AndroidJavaClass cls, T value) where T : struct
        {
            AndroidJavaClass javaEnum = new AndroidJavaClass("java.lang.Enum");
            // Java's Enum.valueOf matches the C# member's ToString name exactly, including case.
            return javaEnum.CallStatic<AndroidJavaObject>("valueOf", cls, value.ToString());
        }

        #endregion
    }
}
