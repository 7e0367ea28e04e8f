/*
 * Banner wraps one BannerInfo and runs its life on screen. Show wires the view's click and close
 * events and the optional parental control, plays the cached video full screen if there is one,
 * then starts a coroutine on QuaroLorMain.Instance that loads the cached picture into the view.
 * Tap checks connectivity, logs a click, then either hands off to parental control or opens the
 * link directly. Opening the link logs a redirect and closes the banner. Show must run before Tap
 * or Close, and Close does nothing without a shown instance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace QuaroLor
{
  internal class Banner
  {
    private readonly BannerInfo _bannerInfo;
    private GameObject _bannerInstance;
    /// <summary>
    /// Set by Show; when non-null, Tap waits for its AgeConfirmed event instead of opening the link
    /// itself.
    /// </summary>
    private IParentalControl _parentalControl;

    public Banner(BannerInfo bannerInfo)
    {
      _bannerInfo = bannerInfo;
    }

    public event Action InternetNotReachable;
    public event Action Closed;
    public event Action PageOpened;

    public bool IsVideo()
    {
      // Path.GetFileName returns null for a null URL, so this is true only when the JSON carried a
      // video link.
      return _bannerInfo.VideoFilename != null;
    }

    public string Id => _bannerInfo.Id.ToString();

    public bool IsPictureInCache()
    {
      // PictureCache resolves files by name alone; a null path means the file is not cached.
      return PictureCache.GetPathByFilename(_bannerInfo.ImageFilename) != null;
    }

    private void OnAgeConfirmed()
    {
      Debug.Log($"[Banner] Age confirmed");
      if (_parentalControl != null)
      {
        // Unsubscribing first lets each Show open the page at most once through this handler.
        _parentalControl.AgeConfirmed -= OnAgeConfirmed;
      }
      OpenDestPage();
    }

    public void Tap()
    {
      Debug.Log($"[Banner] Tap");
      if (Application.internetReachability == NetworkReachability.NotReachable)
      {
        Debug.Log($"[Banner] Internet not reachable");
        DispatchEvent(InternetNotReachable);
        return;
      }

      // The click is logged before the parental gate, so it counts even if the age is never
      // confirmed.
      SendClickStatistics();
      if (_parentalControl != null)
      {
        Debug.Log($"[Banner] Opening parental control");
        _parentalControl.ShowParentalControl();
        return;
      }

      OpenDestPage();
    }

    public void Show(IParentalControl parentalControl, GameObject bannerInstance)
    {
      if (_bannerInfo.VideoFilename != null)
      {
        PlayVideo();
      }

      _parentalControl = parentalControl;
      if (_parentalControl != null)
      {
        _parentalControl.AgeConfirmed += OnAgeConfirmed;
      }

      var bannerView = bannerInstance.GetComponentInChildren<IBannerView>();
      if (bannerView == null)
      {
        throw new Exception("Can't find BannerView component");
      }

      // Stored only after the view is found; if the exception above fires, a later Close returns
      // at once.
      _bannerInstance = bannerInstance;
      bannerView.BannerClicked += Tap;
      bannerView.CloseClicked += CloseClicked;
      // The picture loads asynchronously, so the view stays hidden until the file is read.
      QuaroLorMain.Instance.StartCoroutine(LoadPictureAndShow(bannerView));    
    }
    
    public void Close()
    {
      Debug.Log($"[Banner] Closing banner");
      if (_bannerInstance == null)
      {
        return;
      }

      var view = _bannerInstance.GetComponentInChildren<IBannerView>();
      if (view != null)
      {
        view.BannerClicked -= Tap;
        view.CloseClicked -= CloseClicked;
      }
      if (_parentalControl != null)
      {
        _parentalControl.AgeConfirmed -= OnAgeConfirmed;
      }
      _bannerInstance.GetComponentInChildren<IBannerView>().Hide();
      // Clearing the instance makes repeated Close calls no-ops, so Closed fires once per Show.
      _bannerInstance = null;

      DispatchEvent(Closed);
    }

    private void PlayVideo()
    {
      var videoUrl = "file://" + PictureCache.GetPathByFilename(_bannerInfo.VideoFilename);
      Debug.Log($"[Banner] Showing video from: {videoUrl}");
      Handheld.PlayFullScreenMovie(videoUrl, Color.black, FullScreenMovieControlMode.Hidden);
    }
    
    private IEnumerator LoadPictureAndShow(IBannerView view)
    {
      var pictureUrl = "file://" + PictureCache.GetPathByFilename(_bannerInfo.ImageFilename);

      Debug.Log($"[Banner] Downloading banner picture from: {pictureUrl}");
      var wwwPic = new WWW(pictureUrl);
      yield return wwwPic;
      if (!string.IsNullOrEmpty(wwwPic.error))
      {
        Debug.LogWarning($"[Banner] Can't download picture: {wwwPic.error}");
        yield break;
      }
      Debug.Log($"[Banner] Picture successfully downloaded");

      // The view is logged only when the picture loaded, never on a failed read.
      SendViewStatistics();
      view.Show(wwwPic.texture);
    }

    private void OpenDestPage()
    {
      if (_parentalControl != null)
      {
        _parentalControl.AgeConfirmed -= OnAgeConfirmed;
      }
      Debug.Log($"[Banner] Opening page {_bannerInfo.Url}");
      Application.OpenURL(_bannerInfo.Url);
      SendRedirectStatistics();
      DispatchEvent(PageOpened);
      // PageOpened is raised before Close raises Closed, so listeners see them in that order.
      Close();
    }

    private void SendClickStatistics()
    {
      QuaroLorMain.Instance.StartCoroutine(SendStats(_bannerInfo.Id, BannerRequestBuilder.UserAction.Click));
    }

    private void SendViewStatistics()
    {
      QuaroLorMain.Instance.StartCoroutine(SendStats(_bannerInfo.Id, BannerRequestBuilder.UserAction.View));
    }

    private void SendRedirectStatistics()
    {
      QuaroLorMain.Instance.StartCoroutine(SendStats(_bannerInfo.Id, BannerRequestBuilder.UserAction.Redirect));
    }
    
    private void SendViewedStatistics()
    {
      QuaroLorMain.Instance.StartCoroutine(SendStats(_bannerInfo.Id, BannerRequestBuilder.UserAction.Viewed));
    }

    public static IEnumerator SendStats(string id, BannerRequestBuilder.UserAction action)
    {
      // Polls every 30 seconds, so a statistic waits for connectivity instead of being dropped.
      while (Application.internetReachability == NetworkReachability.NotReachable)
      {
        Debug.Log($"Internet is not reachable");
        yield return new WaitForSeconds(30);
      }

      var url = BannerRequestBuilder.PutLogsUrl(id, action);
      var request = new UnityWebRequest(url, "PUT");
      var operation = request.Send();
      yield return operation;

      Debug.Log($"[Banner] PUT: {request.url}");
      if (request.error != null)
      {
        Debug.LogError($"[Banner] Error sending tracking request: {request.error}");
      }
      else
      {
        Debug.Log($"[Banner] Sending tracking request succeeded");
      }
      // The request is disposed on success and failure alike; a failed PUT is logged, not retried.
      request.Dispose();
    }

    private void CloseClicked()
    {
      Close();
      // Viewed is sent only when the user presses close, not when the banner closes after opening
      // its page.
      SendViewedStatistics();
    }

    private void DispatchEvent(Action evt)
    {
      // An event with no subscribers is null, so this guard keeps raising it from throwing.
      if (evt != null)
      {
        evt();
      }
    }
  }
}
