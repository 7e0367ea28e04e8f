/*
 * Extension methods that look up a key in a string-keyed object dictionary, such as a parsed JSON
 * object, and turn the value into a string, bool, int, long or nested dictionary. Every conversion
 * goes through ToString, so a number stored as a string and a number stored as a number read
 * alike. A missing key or a null value yields null, false, 0 or the caller's default. Parse and
 * cast failures are logged through Log.E and never thrown.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace FenleNix.Impl
{
	/* This is the JsonUtils. It is used to get data from a Json format data.
	 */

	public static class JsonUtils {

		/// <summary>
		/// The json argument itself must not be null, since TryGetValue is called on it directly.
		/// </summary>
		public static string GetOptString(this IDictionary<string, object> json, string key) {
			object value;
			if (json.TryGetValue(key, out value) && value != null)
				return value.ToString();			
			return null;
		}

		public static string GetOptString(this IDictionary<string, object> json, string key, string defaultValue) {
			object value;
			if (json.TryGetValue(key, out value) && value != null)
				return value.ToString();			
			return defaultValue;
		}

		public static bool GetOptBool(this IDictionary<string, object> json, string key) {
			object value;
			if (json.TryGetValue(key, out value) && value != null)
				return value.ToString().ToLower().Equals("true");
			return false;
		}

		public static bool GetOptBool(this IDictionary<string, object> json, string key, bool defaultValue) {
			object value;
			if (json.TryGetValue(key, out value) && value != null)
				return value.ToString().ToLower().Equals("true");
			return defaultValue;
		}

		public static int GetOptInt(this IDictionary<string, object> json, string key) {
			object value;
			if (json.TryGetValue(key, out value) && value != null) {
				try {
					// Parsing fails for a value such as 3.5 (text "3.5") and for text beyond int
					// range such as "3000000000". Both exceptions are caught, and the method
					// returns 0.
					return int.Parse(value.ToString());
				}
				catch (Exception e) {
					// LOG
					Log.E("Can't parse " + value.ToString() + " as int");
				}
			}
			return 0;
		}
		
		public static int GetOptInt(this IDictionary<string, object> json, string key, int defaultValue) {
			object value;
			if (json.TryGetValue(key, out value) && value != null) {
				try {
					return int.Parse(value.ToString());
				}
				catch (Exception e) {
					// LOG
					Log.E("Can't parse " + value.ToString() + " as int");
				}
			}
			return defaultValue;
		}

		public static long GetOptLong(this IDictionary<string, object> json, string key) {
			object value;
			if (json.TryGetValue(key, out value) && value != null) {
				try {
					// This accepts integers too large for GetOptInt, but not fractional text.
					return long.Parse(value.ToString());
				}
				catch (Exception e) {
					// LOG
					Log.E("Can't parse " + value.ToString() + " as long");
				}
			}
			return 0L;
		}
		
		public static long GetOptLong(this IDictionary<string, object> json, string key, long defaultValue) {
			object value;
			if (json.TryGetValue(key, out value) && value != null) {
				try {
					return long.Parse(value.ToString());
				}
				catch (Exception e) {
					// LOG
					Log.E("Can't parse " + value.ToString() + " as long");
				}
			}
			return defaultValue;
		}
		
		public static IDictionary<string, object> GetOptJson(this IDictionary<string, object> json, string key) {
			object value;
			if (json.TryGetValue(key, out value) && value != null) {
				try {
					// Any value that is not a string-keyed object dictionary, such as a list or a
					// number, fails this cast. The method then logs the value and returns null.
					return (IDictionary<string, object>) value;
				}
				catch (Exception e) {
					// LOG
					Log.E("Can't cast " + value.ToString() + " to Dictionary<string, object>");
				}
			}
			return null;
		}
	}
}
