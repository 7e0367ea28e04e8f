// Stands in for Java's java.util.Locale: the device's default locale is the culture of this process.
using System.Globalization;
using UnityEngine;

namespace Stubs.JavaSdk
{
    [JavaClass("java.util.Locale")]
    public sealed class Locale
    {
        readonly CultureInfo _culture;

        Locale(CultureInfo culture) { _culture = culture; }

        public static Locale getDefault() { return new Locale(CultureInfo.CurrentCulture); }
        public string getLanguage() { return _culture.TwoLetterISOLanguageName == "iv" ? "" : _culture.TwoLetterISOLanguageName; }
        public string getCountry() { return _culture.IsNeutralCulture || _culture.Name == "" ? "" : new RegionInfo(_culture.Name).TwoLetterISORegionName; }
    }
}
