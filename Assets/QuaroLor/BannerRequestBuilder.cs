/*
 * Builds the query URLs for the banner server: banners, frequency, logs and static files. Each
 * query string is concatenated from device values read when the URL is built, such as bundle id,
 * system language, screen size and connection type. Platform is always "android", and values are
 * appended without URL encoding.
 */
using System.Text;
using UnityEngine;

namespace QuaroLor
{
  internal static class BannerRequestBuilder
  {
    /// <summary>
    /// Used only by GetStaticUrl; the other URLs take their scheme from Server.
    /// </summary>
    private const string Scheme = "http:";
    private const string Server = "http://ad.banners.example/";
    private const string ApiVersion = "api/v1/";
    private const string ApiFrequence = "frequence?";
    private const string ApiBanners = "banners?";
    private const string ApiLogs = "logs?";

    public static string GetFrequenceUrl()
    {
      var sb = new StringBuilder();
      sb.Append(Server + ApiVersion + ApiFrequence);
      // e.g. bundle id "com.a.b" gives Server +
      // "api/v1/frequence?bundle_id=com.a.b&platform=android".
      sb.Append("bundle_id=" + BundleId + "&");
      sb.Append("platform=" + Platform);

      return sb.ToString();
    }

    public static string GetBannersUrl()
    {
      var sb = new StringBuilder();
      sb.Append(Server + ApiVersion + ApiBanners);
      sb.Append("bundle_id=" + BundleId + "&");
      sb.Append("platform=" + Platform + "&");
      sb.Append("locale=" + Locale + "&");
      sb.Append("resolution=" + Resolution + "&");
      // e.g. a Russian device at 1080x1920 on wifi ends with
      // "locale=ru&resolution=1080x1920&connection_type=wifi".
      sb.Append("connection_type=" + ConnectionType);

      return sb.ToString();
    }

    /// <summary>
    /// Each member becomes the lower-case "action" value that PutLogsUrl appends.
    /// </summary>
    public enum UserAction {View, Viewed, Click, Redirect}
    
    public static string PutLogsUrl(string bannerId, UserAction userAction)
    {
      var sb = new StringBuilder();
      sb.Append(Server + ApiVersion + ApiLogs);
      sb.Append("bundle_id=" + BundleId + "&");
      sb.Append("platform=" + Platform + "&");
      // The banner id is inserted unescaped, just as it came from the JSON.
      sb.Append("banner_id=" + bannerId + "&");

      sb.Append("action=");
      // Every UserAction member has a case, so the query never ends with a bare "action=".
      switch (userAction)
      {
        case UserAction.View:
          sb.Append("view");
          break;
        case UserAction.Viewed:
          sb.Append("viewed");
          break;
        case UserAction.Click:
          sb.Append("click");
          break;
        case UserAction.Redirect:
          sb.Append("redirect");
          break;
      }

      return sb.ToString();
    }

    public static string GetStaticUrl(string partUrl)
    {
      return Scheme + partUrl;
    }

    private static string BundleId => Application.bundleIdentifier;

    private static string Platform => "android";

    private static string Locale
    {
      get
      {
        // Maps Unity's SystemLanguage to a short code; Unknown and any language not listed fall
        // back to "en".
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Afrikaans:
                return "af";
            case SystemLanguage.Arabic:
                return "ar";
            case SystemLanguage.Basque:
                return "eu";
            case SystemLanguage.Belarusian:
                return "by";
            case SystemLanguage.Bulgarian:
                return "bg";
            case SystemLanguage.Catalan:
                return "ca";
            case SystemLanguage.ChineseSimplified:
                return "zh-rCN";
            case SystemLanguage.Chinese:
                return "zh";
            case SystemLanguage.Czech:
                return "cs";
            case SystemLanguage.Danish:
                return "da";
            case SystemLanguage.Dutch:
                return "nl";
            case SystemLanguage.English:
                return "en";
            case SystemLanguage.Estonian:
                return "et";
            case SystemLanguage.Faroese:
                return "fo";
            case SystemLanguage.Finnish:
                return "fi";
            case SystemLanguage.French:
                return "fr";
            case SystemLanguage.German:
                return "de";
            case SystemLanguage.Greek:
                return "el";
            case SystemLanguage.Hebrew:
                return "iw";
            case SystemLanguage.Hungarian:
                return "hu";
            case SystemLanguage.Icelandic:
                return "is";
            case SystemLanguage.Indonesian:
                return "in";
            case SystemLanguage.Italian:
                return "it";
            case SystemLanguage.Japanese:
                return "ja";
            case SystemLanguage.Korean:
                return "ko";
            case SystemLanguage.Latvian:
                return "lv";
            case SystemLanguage.Lithuanian:
                return "lt";
            case SystemLanguage.Norwegian:
                return "no";
            case SystemLanguage.Polish:
                return "pl";
            case SystemLanguage.Portuguese:
                return "pt";
            case SystemLanguage.Romanian:
                return "ro";
            case SystemLanguage.Russian:
                return "ru";
            case SystemLanguage.SerboCroatian:
                return "sh";
            case SystemLanguage.Slovak:
                return "sk";
            case SystemLanguage.Slovenian:
                return "sl";
            case SystemLanguage.Spanish:
                return "es";
            case SystemLanguage.Swedish:
                return "sv";
            case SystemLanguage.Thai:
                return "th";
            case SystemLanguage.Turkish:
                return "tr";
            case SystemLanguage.Ukrainian:
                return "uk";
            case SystemLanguage.Unknown:
                return "en";
            case SystemLanguage.Vietnamese:
                return "vi";
            default:
                return "en";
        }
      }
    }

    /// <summary>
    /// Current screen size in pixels, width first, e.g. "1080x1920".
    /// </summary>
    private static string Resolution => $"{Screen.width}x{Screen.height}";

    private static string ConnectionType
    {
      get
      {
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
          return "wifi";
        }

        if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
          return "mobile";
        }

        // With no network both checks fail, so the query ends with an empty "connection_type=".
        return string.Empty;
      }
    }
  }
}
