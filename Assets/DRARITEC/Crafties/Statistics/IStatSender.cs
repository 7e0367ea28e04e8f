using System;
using System.Collections.Generic;
using DRARITEC.IAP;

namespace DRARITEC.Crafties.Statistics
{
    /// <summary>
    /// One analytics service that StatsCollector fans its events out to.
    /// </summary>
    public interface IStatSender
    {
        void Init();

        /// <summary>
        /// Sent once, on the first run of the game on this device.
        /// </summary>
        void SendRegistration();

        void SendLogin();

        void SceneStart(string scene);

        void SendEvent(string eventName, Category category, IDictionary<string, object> data);

        void SendPurchase(IProduct product, DateTime purchaseStart);

        void Dispose();
    }
}
