using System;
using System.Collections;
using DRARITEC.Crafties.Banner;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace QuaroLor
{
  /// <summary>
  /// Owner of the cross-promo banners: it downloads the banner list, keeps the banners and
  /// shows one between screens. Created on first use and kept across scene loads.
  /// </summary>
  public class QuaroLorMain : MonoBehaviour
  {
    private static QuaroLorMain _instance;
    private readonly BannerStorage _storage = new BannerStorage();
    private readonly BannerTimer _timer = new BannerTimer();
    private IExternalAdvertisingNetwork _adNetwork;

    public static QuaroLorMain Instance
    {
      get
      {
        if (_instance == null)
        {
          new GameObject("QuaroLorMain").AddComponent<QuaroLorMain>();
        }
        return _instance;
      }
    }

    public event Action BannerClosed;

    private void Awake()
    {
      _instance = this;
      DontDestroyOnLoad(gameObject);
      // Appodeal video fills in when none of our own banners can be shown.
      _adNetwork = gameObject.AddComponent<AppodealAdapter>();
      _adNetwork.Closed += OnBannerClosed;
      _adNetwork.Init();
    }

    /// <summary>
    /// The frequence comes first, so the timer has its interval before any banner can be picked.
    /// The banner list then fills the storage, which fetches the pictures and videos into PictureCache.
    /// </summary>
    private IEnumerator Start()
    {
      yield return DownloadFrequence();
      yield return BannerInfoDownloader.DownloadBannerInfo(_storage);
    }

    /// <summary>
    /// The answer is {"frequence": seconds between banners}. Without it the timer keeps its
    /// default: one banner per session.
    /// </summary>
    private IEnumerator DownloadFrequence()
    {
      while (Application.internetReachability == NetworkReachability.NotReachable)
      {
        yield return new WaitForSeconds(30);
      }

      var www = new WWW(BannerRequestBuilder.GetFrequenceUrl());
      yield return www;
      if (!string.IsNullOrEmpty(www.error))
      {
        Debug.LogWarning($"[Banner] Can't get frequence: {www.error}");
        yield break;
      }

      try
      {
        _timer.Timeout = TimeSpan.FromSeconds((int)JObject.Parse(www.text)["frequence"]);
      }
      catch (Exception e)
      {
        Debug.LogWarning($"[Banner] Can't get frequence from json: {e}");
      }
    }

    /// <summary>
    /// Shows a banner when one is ready and returns whether it did; BannerClosed follows a shown
    /// banner. The parental control, when given, is asked before a tap opens the link.
    /// </summary>
    public bool ShowBannerIfPossible(IParentalControl parentalControl)
    {
      if (!_timer.TimeToShow())
      {
        return false;
      }

      var banner = _storage.GetVideoOrBannerToShow();
      if (banner != null && banner.IsPictureInCache())
      {
        banner.Closed += OnBannerClosed;
        banner.Show(parentalControl, CreateBannerView());
      }
      else if (!_adNetwork.TryToShowAd())
      {
        return false;
      }

      _timer.Reset();
      return true;
    }

    private void OnBannerClosed()
    {
      BannerClosed?.Invoke();
    }

    /// <summary>
    /// The banner view as its prefab holds it: a backdrop "Fade" that darkens, and a "Center" that
    /// slides up holding the close button (the first UIButton in the view) and the picture, a
    /// UITexture that is itself a button.
    /// </summary>
    private static GameObject CreateBannerView()
    {
      var view = new GameObject("BannerView");
      var fade = Child(view, "Fade", typeof(UISprite), typeof(TweenColor)).GetComponent<TweenColor>();
      fade.from = Color.clear;
      fade.to = new Color(0f, 0f, 0f, 0.5f);
      fade.duration = 0.3f;
      var center = Child(view, "Center", typeof(TweenPosition));
      var move = center.GetComponent<TweenPosition>();
      move.from = new Vector3(0f, -Screen.height, 0f);
      move.duration = 0.3f;
      Child(center, "CloseButton", typeof(UISprite), typeof(UIButton));
      Child(center, "Picture", typeof(UITexture), typeof(UIButton));
      view.AddComponent<NGUIBannerView>();
      return view;
    }

    private static GameObject Child(GameObject parent, string name, params Type[] components)
    {
      var child = new GameObject(name, components);
      child.transform.SetParent(parent.transform, false);
      return child;
    }
  }
}
