/*
 * Implements IStatSender by turning each call into one GoogleAnalyticsV3 call. Init and Dispose
 * start and stop the session, login and registration are "Session" events, and a scene start is a
 * screen view. Ga is injected and must be set before any call, since no method checks it for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.IAP;
using QuaroLor;
using UnityDI;

namespace DRARITEC.Crafties.Statistics
{
    /// <summary>
    /// Sends the statistics to Google Analytics through the GoogleAnalyticsV3 component on "GAv3".
    /// An event's data goes into the label as "key=value" pairs in the order given.
    /// </summary>
    public class GaStatSender : IStatSender
    {
        [Dependency]
        public GoogleAnalyticsV3 Ga { private get; set; }

        public void Init()
        {
            Ga.StartSession();
        }

        public void SendRegistration()
        {
            Ga.LogEvent("Session", "REGISTRATION", string.Empty, 0);
        }

        public void SendLogin()
        {
            Ga.LogEvent("Session", "LOGIN", string.Empty, 0);
        }

        public void SceneStart(string scene)
        {
            Ga.LogScreen(scene);
        }

        public void SendEvent(string eventName, Category category, IDictionary<string, object> data)
        {
            // For data {"item":"apple","count":2} the label is "item=apple, count=2". Empty data
            // gives an empty label, and null data makes Select throw.
            var label = string.Join(", ", data.Select(kv => kv.Key + "=" + kv.Value).ToArray());
            Ga.LogEvent(category.ToString(), eventName, label, 0);
        }

        public void SendPurchase(IProduct product, DateTime purchaseStart)
        {
            var label = "product=" + product.Id + ", purchaseStartTime=" + purchaseStart.ToUnixTimestamp();
            // The event value is the price cast to long, which truncates, so 1.99 becomes 1.
            Ga.LogEvent(Category.InApp.ToString(), "SUCCESS_PURCHASE", label, (long)product.Price);
        }

        public void Dispose()
        {
            Ga.StopSession();
        }
    }
}
