// Stand-in for ZPlayerPrefs (PlayerPrefs with encrypted keys and values): stores in PlayerPrefs as given, unencrypted.
using UnityEngine;

public static class ZPlayerPrefs
{
    public static void SetString(string key, string value) { PlayerPrefs.SetString(key, value); }
    public static string GetString(string key) { return PlayerPrefs.GetString(key); }
    public static void Save() { PlayerPrefs.Save(); }
}
