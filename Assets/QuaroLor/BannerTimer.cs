/*
 * Tracks when a banner may next be shown: due at once after construction.
 */
using System;

namespace QuaroLor
{
  class BannerTimer
  {
    private DateTime _nextShowTime;

    public BannerTimer()
    {
      _nextShowTime = DateTime.Now;
      Timeout = TimeSpan.MaxValue;
    }

    public TimeSpan Timeout
    {
      get;
      set;
    }

    public bool TimeToShow()
    {
      return DateTime.Now >= _nextShowTime;
    }

    public void Reset()
    {
      // MaxValue means never due again; adding it to Now would overflow DateTime.
      _nextShowTime = Timeout == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.Now + Timeout;
    }
  }
}
