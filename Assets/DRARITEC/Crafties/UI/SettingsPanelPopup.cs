/*
 * Runs the settings window: sound and music toggles mirror AudioSettings, and info buttons open
 * the manual page, the legal documents and promo code entry, while RestoreInApps drives a restore
 * of purchases. Opening the window hides the full-version banner. Start hides the restore button,
 * places the manual button and reads the current audio state into the toggles. A restore passes
 * internet and initialization checks, shows a spinning message, waits 2.5 seconds, then calls
 * RestorePurchases and replaces the message with the result once the manager reports back;
 * _restoreStarted blocks a second restore in the meantime.
 */
using System.Collections;

using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.InApp;
using DRARITEC.Unity.Extensions;
using EvvoRo;
using DRARITEC.Promo;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    public class SettingsPanelPopup : WindowPopup
    {
        private UIToggle _soundButton;
        private UIToggle _musicButton;
        private bool _restoreStarted;

        [Dependency]
        public DRARITEC.Crafties.Audio.AudioSettings AudioSettings { private get; set; }

        [Dependency]
        public InAppPurchaseManager InAppManager { private get; set; }

        [Dependency]
        public UIController UiController { private get; set; }

        public override void Awake()
        {
            base.Awake();
        }

        public override void Show()
        {
            base.Show();
            UiController.HidePurchaseFullVersionPopup();
        }

        public void Start()
        {
            DisableButtonRestore();
            AdjustManualButton();
            _soundButton = gameObject.FindChildRecoursively("SoundButton").GetComponent<UIToggle>();
            _musicButton = gameObject.FindChildRecoursively("MusicButton").GetComponent<UIToggle>();
            _musicButton.value = AudioSettings.IsMusicOn();
            _soundButton.value = AudioSettings.IsSoundOn();
            _restoreStarted = false;
        }

        public void OnCheckSettingsMusic()
        {
            // The toggle's value at the moment of the call is written as it is.
            AudioSettings.ChangeMusicSettings(_musicButton.value);
        }

        public void OnCheckSettingsSound()
        {
            AudioSettings.ChangeSoundSetting(_soundButton.value);    
        }

        public void ShowManualButtonPressed()
        {
            HtmlPagePopup htmlPagePopup = gameObject.FindChildRecoursively("ButtonManual").GetComponent<HtmlPagePopup>();
            // The manual is a page in StreamingAssets, with its URL built by the UniWebView
            // helper.
            htmlPagePopup.Url = UniWebViewHelper.streamingAssetURLForPath("faq/Paper-tales.html");
            htmlPagePopup.ShowPage();
        }

        private void AdjustManualButton()
        {
            GameObject buttonManual = gameObject.FindChildRecoursively("ButtonManual");
            // Places the button 22.5 units left of and 113 units below the popup's own local
            // position; the two-argument Vector3 sets z to 0.
            buttonManual.transform.localPosition = new Vector3(base.transform.localPosition.x - 22.5f,base.transform.localPosition.y - 113.0f);
        }

        public void ShowConfidentialPoliceButtonPressed()
        {
            EvvoRoMain.Instance.ShowPrivacyPolicy();
        }

        public void ShowUserAgreementButtonPressed()
        {
            EvvoRoMain.Instance.ShowUserAgreement();
        }

        public void ShowPromotionalCodesButtonPressed()
        {
            DRARITECPromocodesMain.Instance.ShowPromocodesEnterWindow();
        }

        private void DisableButtonRestore()
        {
            var restoreButton = gameObject.FindChildRecoursively("ButtonRestoreInapps");
            restoreButton.SetActive(false);
        }

        public void RestoreInApps()
        {
            // A second tap while a restore is pending does nothing.
            if (_restoreStarted)
            {
                return;
            }

            if (!InAppManager.HasInternetConnection())
            {
                UiController.ShowMessage(Localization.Get("MESSAGE_TITLE_NO_INTERNET"), Localization.Get("MESSAGE_NO_INTERNET"),
                                  MessagePopup.MessagePopupButtonEnum.CloseButton);
                return;
            }

            if (!InAppManager.Inited)
            {
                UiController.ShowMessage(Localization.Get("RESTORE_TITLE"), Localization.Get("RESTORE_INAPP_ERROR"),
                 MessagePopup.MessagePopupButtonEnum.CloseButton);
                return;
            }

            // Set before the rotating message appears, so taps during the 2.5-second wait are
            // ignored.
            _restoreStarted = true;
            UiController.ShowMessage(Localization.Get("RESTORE_TITLE"), Localization.Get("RESTORING"), 
                                     MessagePopup.MessagePopupButtonEnum.RotateButton);
            StartCoroutine(Restore());
        }

        private IEnumerator Restore()
        {
            yield return new WaitForSeconds(2.5F);
            // The handler is attached right before the request and removed inside the handler, so
            // it is only attached for one restore.
            InAppManager.OnRestorePurchaseFinished += OnRestorePurchaseFinished;
            InAppManager.RestorePurchases();
        }

        private void OnRestorePurchaseFinished(bool isRestored)
        {
            // Closes the top popup, which is the restoring message unless another popup was pushed
            // since; a failure offers a Settings button, a success a Close button.
            UiController.HideCurrentPopup();
            UiController.ShowMessage(Localization.Get("RESTORE_TITLE"), 
                                     Localization.Get(isRestored ? "RESTORE_INAPP_SUCCESS" : "RESTORE_INAPP_ERROR"),
                                     isRestored
                                         ? MessagePopup.MessagePopupButtonEnum.CloseButton
                                         : MessagePopup.MessagePopupButtonEnum.SettingsButton);

            InAppManager.OnRestorePurchaseFinished -= OnRestorePurchaseFinished;
            _restoreStarted = false;
        }
    }
}
