// Stand-in for the Google Analytics for Unity plug-in's GoogleAnalyticsV3 component (on "GAv3"): hits are recorded in Hits and printed, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    static GoogleAnalyticsV3 instance;

    /// <summary>Host side: the hits logged on this component, oldest first, e.g. "Event Appodeal/VIDEO_SNOWN/Video/1".</summary>
    public readonly List<string> Hits = new List<string>();

    public static GoogleAnalyticsV3 getInstance() { return instance; }

    /// <summary>The plug-in keeps its tracker object across scene loads.</summary>
    void Awake() { instance = this; DontDestroyOnLoad(gameObject); }

    public void StartSession() { Hit("StartSession"); }
    public void StopSession() { Hit("StopSession"); }
    public void LogScreen(string title) { Hit("Screen " + title); }
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hit("Event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
    }

    void Hit(string hit)
    {
        Hits.Add(hit);
        Debug.Log("[GoogleAnalyticsV3] " + hit);
    }
}
