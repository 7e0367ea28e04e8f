// Stands in for the java.lang/java.io/java.util objects the SDK's Java side hands to C# (Float, File, Date, Map, Enum.valueOf).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Stubs.JavaSdk
{
    public sealed class JavaFloat
    {
        readonly float _value;
        public JavaFloat(float value) { _value = value; }
        public float floatValue() { return _value; }
        /// <summary>
        /// Whole values print as "1" here, where Java's Float.toString gives "1.0".
        /// </summary>
        public override string ToString() { return _value.ToString(CultureInfo.InvariantCulture); }
    }

    public sealed class JavaFile
    {
        readonly string _path;
        public JavaFile(string path) { _path = path; }
        public string getAbsolutePath() { return Path.GetFullPath(_path); }
        public override string ToString() { return _path; }
    }

    public sealed class JavaDate
    {
        readonly DateTime _utc;
        public JavaDate(DateTime utc) { _utc = utc; }
        /// <summary>Java's format: "1 May 2016 10:00:00 GMT".</summary>
        public string toGMTString() { return _utc.ToString("d MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture); }
    }

    public sealed class JavaMap
    {
        readonly IDictionary<string, string> _map;
        public JavaMap(IDictionary<string, string> map) { _map = map; }
        public JavaSet keySet() { return new JavaSet(_map.Keys.ToArray<object>()); }
        public object get(object key) { string value; return key is string && _map.TryGetValue((string)key, out value) ? value : null; }
        public override string ToString() { return "{" + string.Join(", ", _map.Select(p => p.Key + "=" + p.Value)) + "}"; }
    }

    public sealed class JavaSet
    {
        readonly object[] _items;
        public JavaSet(object[] items) { _items = items; }
        public object[] toArray() { return _items; }
    }

    [JavaClass("java.lang.Enum")]
    public static class JavaEnum
    {
        /// <summary>
        /// Enum.Parse also takes numeric or comma-joined names, which Java's Enum.valueOf rejects
        /// with an IllegalArgumentException.
        /// </summary>
        public static object valueOf(Type enumClass, string name) { return Enum.Parse(enumClass, name); }
    }
}
