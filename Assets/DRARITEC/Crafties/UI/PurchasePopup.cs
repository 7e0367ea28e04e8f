/*
 * Fills the purchase window for InAppManager.CurrentProduct: the localized price goes into the buy
 * label, and the serialized entry with the same product id supplies the title, badge and sprite.
 * CurrentProduct must be set before the prefab is instantiated, as UIController.ShowPurchasePopup
 * does. Buy and back presses go to the UI state machine as PurchaseProduct and OnClosePressed.
 */
using System;
using System.Linq;
using DRARITEC.Crafties.InApp;
using NodeCanvas.StateMachines;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    public class PurchasePopup: WindowPopup
    {
        [Serializable]
        public class Entry
        {
            public string ProductId;
            public string SpriteName;
            public string TitleKey;
            public string BadgeKey;
        }

        [SerializeField]
        private UISprite _sprite;

        [SerializeField]
        private UILabel _priceLabel;

        [SerializeField]
        private UILabel _titleLabel;

        [SerializeField]
        private UILabel _badgeLabel;

        [SerializeField]
        private Entry[] _entries;

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { private get; set; }

        [Dependency]
        public InAppPurchaseManager InAppManager { protected get; set; }

        public override void Awake()
        {
            base.Awake();
            // The INAPP_BUY_LEVEL text is a format string whose {0} receives the localized price.
            _priceLabel.text = string.Format(Localization.Get("INAPP_BUY_LEVEL"),InAppManager.CurrentProduct.LocalizedPrice);
            Entry targetEntry = GetEntry();
            // With no matching entry the title, badge and sprite keep the prefab's values.
            if (targetEntry == null)
            {
                Debug.LogError("Can't find sprite name for product " + InAppManager.CurrentProduct.Id);
                return;
            }

            _titleLabel.text = Localization.Get(targetEntry.TitleKey);
            _badgeLabel.text = Localization.Get(targetEntry.BadgeKey);
            _sprite.spriteName = targetEntry.SpriteName;

            _sprite.GetAtlasSprite();
        }

        private Entry GetEntry()
        {
            // If product ids repeat, the first matching entry wins.
            return _entries.FirstOrDefault(entry => entry.ProductId == InAppManager.CurrentProduct.Id);
        }

        public void OnBuyPressed()
        {
            UiFsm.SendEvent("PurchaseProduct");
        }

        public override void OnBackPressed()
        {
            UiFsm.SendEvent("OnClosePressed");
        }
    }
}
