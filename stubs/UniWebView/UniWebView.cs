// Stand-in for the UniWebView plug-in: the page is fetched through the engine's WWW; the host navigates the view and presses its close button.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate void ReceivedMessageDelegate(UniWebView webView, UniWebViewMessage message);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event LoadCompleteDelegate OnLoadComplete;
    public event ReceivedMessageDelegate OnReceivedMessage;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    Coroutine loading;

    public string url { get; set; }
    public UniWebViewEdgeInsets insets { get; set; } = new UniWebViewEdgeInsets(0, 0, 0, 0);
    public bool toolBarShow { get; set; }
    public bool autoShowWhenLoadComplete { get; set; }

    /// <summary>Host side: whether the view is on screen, the last page's text, whether a load is running, the spinner setting.</summary>
    public bool Shown { get; private set; }
    public string PageText { get; private set; }
    public bool Loading { get; private set; }
    public bool ShowSpinnerWhenLoading { get; private set; }

    public void SetShowSpinnerWhenLoading(bool show) => ShowSpinnerWhenLoading = show;
    public void Show(bool fade = false) => Shown = true;
    public void Hide() => Shown = false;

    public void Load() => Load(url);

    public void Load(string url)
    {
        this.url = url;
        if (loading != null) StopCoroutine(loading);
        Loading = true;
        loading = StartCoroutine(Fetch(url));
    }

    IEnumerator Fetch(string pageUrl)
    {
        yield return null;
        var www = new WWW(pageUrl);
        yield return www;
        Loading = false;
        loading = null;
        PageText = www.text;
        bool success = www.error == null;
        OnLoadComplete?.Invoke(this, success, www.error);
        if (success && autoShowWhenLoadComplete) Show();
    }

    /// <summary>Host side: the page navigates to <paramref name="url"/>; a uniwebview:// URL raises OnReceivedMessage, any other loads.</summary>
    public static void HostNavigate(UniWebView view, string url)
    {
        if (url.StartsWith("uniwebview://", StringComparison.OrdinalIgnoreCase)) view.OnReceivedMessage?.Invoke(view, new UniWebViewMessage(url));
        else view.Load(url);
    }

    /// <summary>Host side: the user presses the view's close (back) button; when OnWebViewShouldClose allows it the view is hidden and removed.</summary>
    public static void HostClose(UniWebView view)
    {
        if (view.OnWebViewShouldClose != null && !view.OnWebViewShouldClose(view)) return;
        view.Hide();
        Destroy(view);
    }
}

/// <summary>A uniwebview://path?key=value URL the page navigated to.</summary>
public class UniWebViewMessage
{
    public UniWebViewMessage(string rawMessage)
    {
        this.rawMessage = rawMessage;
        var rest = rawMessage.Substring(rawMessage.IndexOf("://", StringComparison.Ordinal) + 3);
        int q = rest.IndexOf('?');
        path = Uri.UnescapeDataString(q < 0 ? rest : rest.Substring(0, q));
        if (q < 0) return;
        foreach (var pair in rest.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            args[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
        }
    }

    public string rawMessage { get; }
    public string path { get; }
    public Dictionary<string, string> args { get; } = new Dictionary<string, string>();
}

public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;
    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight) { top = aTop; left = aLeft; bottom = aBottom; right = aRight; }
}

public static class UniWebViewHelper
{
    public static string streamingAssetURLForPath(string path) => "file://" + Path.Combine(Application.streamingAssetsPath, path);
}
