using System;
using System.Collections.Generic;
using System.Globalization;

namespace DRARITEC.Generic
{
    /// <summary>
    /// StringID [Struct] - a globally consistent string representation (i.e. useful for net).
    /// </summary>
	public struct StringID : IEquatable<StringID>, IComparable<StringID>
    {
        private class Entry
        {
            public string OrigStr;
            public string LowcaseStr;
        }

        /// <summary>
        /// Entries are only ever added, never removed, so the registry grows by one for each
        /// distinct normalized string.
        /// </summary>
        private static readonly Dictionary<string, Entry> Registry;  // A dictionary of all registered strings
        private static readonly Entry NullEntry;
        private readonly Entry _id;  // This is the actual handle, we could compile out the dictionary lookup in a release build to speed things up.

        // Constructor
        public StringID(string str)
        {
            // Null becomes empty, then the string is lowercased and trimmed, so "  Foo " and "foo"
            // share one key.
            string lowStr = str?.ToLower(CultureInfo.InvariantCulture).Trim() ?? string.Empty;

            // The key is the normalized form, so the first spelling registered is kept as OrigStr.
            // If "Foo" came first, "FOO" later still converts back to "Foo".
            if (Registry.TryGetValue(lowStr, out _id))              // If it's registered already, use that ID
                return;  // Quick early-out :)
                                                                    // If it's FULLY UN-registered, register it and use that ID
            Registry[lowStr] = _id = new Entry { OrigStr = str, LowcaseStr = lowStr };
        }

        // Static Constructor
        static StringID()
        {
            Registry = new Dictionary<string, Entry>();     // Wipe the dictionary (Needed for Mono, not for .NET)
            NullEntry = new Entry { OrigStr = string.Empty, LowcaseStr = string.Empty };
            // Null, "" and whitespace-only strings all normalize to the empty key, so they all
            // yield NullEntry and IsEmpty().
            Registry[string.Empty] = NullEntry;               // Let string.Empty always map to the null entry.
        }

        // Implicit conversion operators
        public static implicit operator StringID(string str) => new StringID(str);
        public static implicit operator string(StringID id) => id._id.OrigStr;

        // Equality and equatability comparison operators
        public override int GetHashCode() => _id.GetHashCode();
        public bool IsEmpty() => ReferenceEquals(_id, NullEntry);
        public bool IsNotEmpty() => !ReferenceEquals(_id, NullEntry);
        /// <summary>
        /// Equality is reference identity on the shared entry. This holds because the registry
        /// keeps exactly one Entry per normalized key.
        /// </summary>
        public bool Equals(StringID other) => ReferenceEquals(_id, other._id);
        public override bool Equals(object other) => other is StringID id && ReferenceEquals(_id, id._id);

        /// <summary>
        /// Ordering uses the lowercase form, so it agrees with equality on case.
        /// </summary>
        public int CompareTo(StringID other) => string.Compare(_id.LowcaseStr, other._id.LowcaseStr, StringComparison.InvariantCultureIgnoreCase);

        public static bool operator ==(StringID id1, StringID id2) => ReferenceEquals(id1._id, id2._id);  // This doesn't do a char-by-char compare!
        public static bool operator !=(StringID id1, StringID id2) => !ReferenceEquals(id1._id, id2._id);

        // To string conversion override
        public override string ToString() => _id.OrigStr;
        public string ToLowcaseString() => _id.LowcaseStr;  // Not overriding, that way we don't cause any unnecessary lowercase operations they don't need.

        public static int RegistrySize() => Registry.Count;
    }
}
