/*
 * Shows the promocode dialogs through native popups with localized text. ShowPromocodesEnterWindow
 * opens an input popup. On confirm, it subscribes one-shot handlers to the singleton's started and
 * completed events and then starts activation, so a preloader is shown while the request runs and
 * hidden when it ends. DRARITECPromocodesMain later calls ShowMessagePopup with the server
 * response, which is mapped to a localized message and shown with a single OK button.
 */
using System.Collections;
using DRARITEC.Promo;
using UnityEngine;

namespace DRARITEC.Promo.NativeUI
{
    public class NativeUserInterface : IUserInterface
    {
        /// <summary>
        /// Each message property looks up its localization key on every read rather than caching
        /// the text.
        /// </summary>
        private string NotFoundPromoMessage
        {
            get { return Localization.Get ("PROMOCODES_ERROR_NOT_FOUND"); }
        }
        
        private string PromoAlredyActivatedMessage
        {
            get { return Localization.Get ("PROMOCODES_ERROR_ALREADY_ACTIVATED"); }
        }
        
        private string PromoSuccessfulyActivatedMessage
        {
            get { return Localization.Get ("PROMOCODES_SUCCSESS_MESSAGE"); }
        }

        private string PromoInputFieldEmptyMessage
        {
            get { return Localization.Get("PROMOCODES_INPUTFIELD_EMPTY_MESSAGE"); }
        }
        
        private string PromoLostInternetConnectionMessage
        {
            get { return Localization.Get ("PROMOCODES_ERROR_NO_INTERNET"); }
        }
        
        private string DefaultErrorMessage
        {
            get { return Localization.Get ("PROMOCODES_DEFAULT_ERROR"); }
        }

        /// <summary>
        /// The handler removes itself before hiding the preloader, so each subscription made in
        /// ShowPromocodesEnterWindow handles only one completion.
        /// </summary>
        private void OnActivationProcessCompleted()
        {
            DRARITECPromocodesMain.Instance.ActivationProcessCompleted -= OnActivationProcessCompleted;

            MNP.HidePreloader();
        }

        private void OnActivationProcessStarted()
        {
            DRARITECPromocodesMain.Instance.ActivationProcessStarted -= OnActivationProcessStarted;

            MNP.ShowPreloader(string.Empty, string.Empty);
        }

        /// <summary>
        /// PromoNotValidScheme shares the not-found text. PromoServerError and any other response
        /// not listed get the default error message.
        /// </summary>
        public void ShowMessagePopup(ServerResponse response)
        {
            switch (response)
            {
                case ServerResponse.PromoNotValidScheme:
                case ServerResponse.PromoNotFound:
                    this.ShowMessagePopup(NotFoundPromoMessage);
                    break;
                case ServerResponse.PromoAlredyActivated:
                    this.ShowMessagePopup(PromoAlredyActivatedMessage);
                    break;
                case ServerResponse.PromoSuccessfullyActivated:
                    this.ShowMessagePopup(PromoSuccessfulyActivatedMessage);
                    break;
                case ServerResponse.PromoEmpty:
                    this.ShowMessagePopup(PromoInputFieldEmptyMessage);
                    break;
                case ServerResponse.NoInternet:
                    this.ShowMessagePopup(PromoLostInternetConnectionMessage);
                    break;
                default:
                    this.ShowMessagePopup(DefaultErrorMessage);
                    break;
            }
        }

        private void ShowMessagePopup(string message)
        {
            CreateMessagePopupAndShow(message);
        }

        /// <summary>
        /// The popup gets one button, labelled from PROMOCODES_OK_BUTTON, whose action only writes
        /// an empty log line.
        /// </summary>
        private static void CreateMessagePopupAndShow(string message)
        {
            MNPopup popup = new MNPopup(message, string.Empty);
            var buttonMessage = Localization.Get("PROMOCODES_OK_BUTTON");
            popup.AddAction(buttonMessage, () =>
            {
                Debug.Log(string.Empty);
            });

            popup.Show();
        }

        private IEnumerator ShowingMessagePopup(string message)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            CreateMessagePopupAndShow(message);
        }

        public void ShowPromocodesEnterWindow()
        {
            var messageTitle = Localization.Get("PROMOCODES_INPUT_MESSAGE");

            var actionButtonMessage = Localization.Get("PROMOCODES_BUTTON");
            // Input is limited to six characters, auto-capitalized, and shown unmasked.
            var popup = new MNInputTextPopup(messageTitle, string.Empty, actionButtonMessage)
             {
                Autocapitalization = true,
                SecuredText = false,
                TextLimit = 6
             };

            // The handlers are attached before LaunchActivation because the started event is
            // raised inside that call. Attaching them afterwards would miss it, and the preloader
            // would not appear.
            popup.OnPositiveButtonPressed += promocode =>
            {
                DRARITECPromocodesMain.Instance.ActivationProcessCompleted += OnActivationProcessCompleted;
                DRARITECPromocodesMain.Instance.ActivationProcessStarted += OnActivationProcessStarted;
                
                DRARITECPromocodesMain.Instance.LaunchActivation(promocode);
            };

            popup.Show();
        }
    }
}
