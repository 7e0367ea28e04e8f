// Stand-in for NGUI's NGUITools helpers and its Localization table (no table loaded: keys come back as they are).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
    /// <summary>A copy of prefab as a child of parent, on the parent's layer; Awake runs once it is in place.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = Object.Instantiate(prefab, parent.transform);
        go.layer = parent.layer;
        return go;
    }

    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }

    /// <summary>Takes the object out of its parent at once (so layouts no longer count it), then destroys it.</summary>
    public static void Destroy(Object obj)
    {
        var go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    /// <summary>Random integer from min to max, both included.</summary>
    public static int RandomRange(int min, int max) { return min == max ? min : Random.Range(min, max + 1); }

    /// <summary>Rounds the local positions of the widgets under t to whole UI units.</summary>
    public static void MakePixelPerfect(Transform t)
    {
        foreach (var w in t.GetComponentsInChildren<UIWidget>())
        {
            var p = w.transform.localPosition;
            w.transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
        }
    }
}

public static class Localization
{
    static readonly Dictionary<string, Dictionary<string, string>> tables = new Dictionary<string, Dictionary<string, string>>();

    public static string language { get; set; } = "English";

    /// <summary>The languages whose tables are loaded (none unless the host calls Set).</summary>
    public static string[] knownLanguages { get { return tables.Keys.ToArray(); } }

    /// <summary>Loads (replaces) one language's table.</summary>
    public static void Set(string languageName, Dictionary<string, string> dictionary) { tables[languageName] = dictionary; }

    /// <summary>The key's text in the current language; the key itself when there is none.</summary>
    public static string Get(string key)
    {
        Dictionary<string, string> table;
        string value;
        return key != null && tables.TryGetValue(language, out table) && table.TryGetValue(key, out value) ? value : key;
    }

    public static string Format(string key, params object[] parameters) { return string.Format(Get(key), parameters); }
}
