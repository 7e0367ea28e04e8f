/*
 * Decides the UI language once at Awake and writes it to the global Localization.language. It
 * starts from Application.systemLanguage. On Android it also logs the default java.util.Locale and
 * uses it to turn an Unknown result into Hindi or Malay, to force Filipino, and to keep Portuguese
 * only for Brazil. Chinese variants are folded into one name, and any result missing from
 * Localization.knownLanguages becomes English.
 */
namespace DRARITEC.Config
{
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Picks the UI language from Application.systemLanguage, with device locale checks for
    /// languages it reports as Unknown. Falls back to English when the result is not a known
    /// language.
    /// </summary>
    public class LocalizationInitializer : MonoBehaviour {
        public LocalizationInitializer() {}

        /// <summary>
        /// Only the country is compared, so any language with country BR counts. Callers check for
        /// Android first because AndroidJavaClass needs the Java runtime.
        /// </summary>
        private bool IsBrazil()
        {
            var cls = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject loc = cls.CallStatic<AndroidJavaObject>("getDefault");
            return loc.Call<string>("getCountry") == "BR";
        }

        /// <summary>
        /// Both country and language must match, so English set in India does not count.
        /// </summary>
        private bool IsHindi() {
            var cls = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject loc = cls.CallStatic<AndroidJavaObject>("getDefault");
            return loc.Call<string>("getCountry") == "IN" && 
                   loc.Call<string>("getLanguage") == "hi";
        }

        private bool IsMalay() {
            var cls = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject loc = cls.CallStatic<AndroidJavaObject>("getDefault");
            return loc.Call<string>("getCountry") == "MY" && 
                loc.Call<string>("getLanguage") == "ms";
        }

        /// <summary>
        /// Returns false, so the Chinese branch in Awake always chooses "Chinese (Simplified)".
        /// </summary>
        private bool NoSimplifiedChinese() {
            return false;
        }

        private bool IsFilipino() {
            var cls = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject loc = cls.CallStatic<AndroidJavaObject>("getDefault");
            return loc.Call<string>("getCountry") == "PH" && 
                loc.Call<string>("getLanguage") == "fil";
        }

        /// <summary>
        /// The Filipino test runs after the Unknown checks, so it also overrides a Hindi or Malay
        /// result.
        /// </summary>
        public void Awake() {
            // Get default system language.
            string language = Application.systemLanguage.ToString();
            print("Current system language is " + language);

            // The device locale is read through Java, which exists only on Android.
            var onAndroid = Application.platform == RuntimePlatform.Android;
            if (onAndroid) {
            var cls = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject loc = cls.CallStatic<AndroidJavaObject>("getDefault");
            Debug.Log("Country: " + loc.Call<string>("getCountry"));
            Debug.Log("Language: " + loc.Call<string>("getLanguage"));
            }

            // Check individual cases.
            if ("Unknown" == language && onAndroid) {
                // Reached only when systemLanguage has no value for the device language. Hindi is
                // tested before Malay, and if neither matches, the value stays "Unknown" and goes
                // to the knownLanguages check.
                if (IsHindi())
                    language = "Hindi";
                else if (IsMalay())
                    language = "Malay";
            }
            
            // Filipino overrides whatever systemLanguage reported.
            if (onAndroid && IsFilipino())
                language = "Filipino";

            else if ("Chinese" == language || 
                     "ChineseSimplified" == language) {
                if (NoSimplifiedChinese())
                    language = "English";
                else
                    language = "Chinese (Simplified)";
            }

            else if ("Portuguese" == language && 
                     ! (onAndroid && IsBrazil()))
                language = "English";

            // Check if current language is supported.
            if (global::Localization.knownLanguages.Any(l => l == language))
                global::Localization.language = language;
            else
                global::Localization.language = "English";
        }
    }
}
