/*
 * Limits how often an ad type is shown: TimeToShow stays false until the timeout has passed since
 * construction or the last Reset, measured with local DateTime.Now.
 */
using System;
using UnityEngine;

namespace DRARITEC.AppodealAds
{
    public class AppodealTimer
    {
        private readonly TimeSpan _timeout;
        private DateTime _nextShowTime;

        public AppodealTimer(TimeSpan timeout)
        {
            _timeout = timeout;
            _nextShowTime = DateTime.Now + _timeout;
        }

        public bool TimeToShow()
        {
            return DateTime.Now >= _nextShowTime;
        }

        public void Reset()
        {
            _nextShowTime = DateTime.Now + _timeout;
            Debug.Log("Timer was reseted. Next time: " + _nextShowTime);
        }
    }
}
