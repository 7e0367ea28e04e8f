using System;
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
    }

    /// <summary>
    /// Shows a banner when one is ready and returns whether it did; BannerClosed follows a shown
    /// banner. The parental control, when given, is asked before a tap opens the link.
    /// </summary>
    public bool ShowBannerIfPossible(IParentalControl parentalControl)
    {
      return false;
    }
  }
}
