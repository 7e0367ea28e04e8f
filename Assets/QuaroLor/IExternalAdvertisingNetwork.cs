using System;

namespace QuaroLor
{
  /// <summary>
  /// An outside ad network shown in place of the game's own banners.
  /// </summary>
  public interface IExternalAdvertisingNetwork
  {
    event Action Shown;
    event Action Closed;

    void Init();

    /// <summary>
    /// Returns false when nothing was shown; Closed is then not raised.
    /// </summary>
    bool TryToShowAd();

    bool CanShowAnything();
  }
}
