/*
 * Maps C# enum values to Java enum constants by name. The constructor loads every constant from
 * the Java enum's values() once and keys it by its toString text, and both Convert overloads look
 * that text up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FenleNix.Android
{
	class AndroidEnum<T>
	{
		readonly IDictionary<String, AndroidJavaObject> _values;

		public AndroidEnum(String className) {
			AndroidJavaClass cls = new AndroidJavaClass(className);
			AndroidJavaObject values = cls.CallStatic<AndroidJavaObject> ("values");
			AndroidJavaObject[] array = AndroidJNIHelper.ConvertFromJNIArray<AndroidJavaObject[]>(values.GetRawObject());
			_values = new Dictionary<String, AndroidJavaObject> ();
			foreach (AndroidJavaObject item in array) {
			    String name = item.Call<String>("toString");
				_values.Add(name, item);
			}
		}

		public AndroidJavaObject Convert(T value) {
			// A name with no matching constant throws KeyNotFoundException.
			return _values [value.ToString()];
		}

		public AndroidJavaObject Convert(String value) {
			return _values [value];
		}
	}
}
