using System;
using UnityEngine;

namespace QuaroLor
{
  /// <summary>
  /// On-screen view of one banner picture with a close button.
  /// </summary>
  public interface IBannerView
  {
    event Action BannerClicked;
    event Action CloseClicked;

    void Show(Texture2D texture);

    void Hide();
  }
}
