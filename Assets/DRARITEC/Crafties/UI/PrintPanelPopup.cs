/*
 * Shows the character editor's print panel, which turns the current character into a texture and
 * either prints it or saves it to the gallery. Awake wires the center and fade tweeners, and each
 * finish of a hooked tweener re-enables the UI, also closing the popup once Hide has begun.
 * ShowPanel picks colored or outline output and, below Android API level 19, skips the choice and
 * saves at once. Save and Print share the _isRun flag, so only one job runs at a time, and both
 * end by sending OnPrintEnd to the UI state machine.
 */
using System.Collections;

using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.CharEditor;
using DRARITEC.Crafties.Extensions;
using DRARITEC.Unity.Extensions;

using NodeCanvas.StateMachines;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    public class PrintPanelPopup : Popup
    {
        private EditorMain _editorMain;
        private bool _isHiding;
        private UITweener _centerTweener;
        private UITweener _fadeTweener;
        /// <summary>
        /// Starts true; only the outline button name in ShowPanel clears it, and no member here
        /// sets it back.
        /// </summary>
        private bool _isColored = true;
        private bool _isRun;

        [Dependency]
        public UIController UiController { protected get; set; }

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { protected get; set; }

        public override void Awake()
        {
            base.Awake();
            _centerTweener = gameObject.FindChildRecoursively("Center").GetComponent<UITweener>();
            _fadeTweener = gameObject.FindChildRecoursively("Fade").GetComponent<UITweener>();
            // The editor is found by scene object name, so a scene without an object named
            // CharacterEditor makes this throw.
            _editorMain = GameObject.Find("CharacterEditor").GetComponent<EditorMain>();
            _centerTweener.AddOnFinished(TweenComplete);
        }

        public override void Show()
        {
            _centerTweener.PlayForward();
            SoundExtensions.Play(Sound.PopupShow);
        }

        public void ShowPanel(string printType)
        {
            if (printType == "PrintOutlinePlateButton")
            { 
                _isColored = false;
            }

            _centerTweener.PlayReverse();

            if (DoNotShowPanel())
            {
                Save();
                return;
            }

            // From here _centerTweener points at the buttons panel, so Hide and later finishes act
            // on it; the Center tweener keeps its TweenComplete handler as well.
            _centerTweener = gameObject.FindChildRecoursively("ButtonsPopup").GetComponent<UITweener>();
            _centerTweener.AddOnFinished(TweenComplete);
            _centerTweener.PlayForward();
        }

        public override void Hide()
        {
            SoundExtensions.Play(Sound.PopupHide);
            _isHiding = true;
            _centerTweener.PlayReverse();
            _fadeTweener.PlayReverse();
        }

        private bool DoNotShowPanel()
        {
            return AndroidExtensions.GetAndroidApiVersion() < 19;
        }

        private void TweenComplete()
        {
            if (_isHiding)
            {
                base.Hide();
            }
            UiController.EnableUi();
        }

        public void Save()
        {
            // Ignored while a job runs or the popup is closing; the coroutine clears _isRun when
            // it ends.
            if (!_isRun && !_isHiding)
            {
                StartCoroutine(Saveing());
                _isRun = true;
            }
        }

        public void Print()
        {
            if (!_isRun && !_isHiding)
            {
                StartCoroutine(Printing());
                _isRun = true;
            }
        }

        private IEnumerator Printing()
        {
            // Fader id 2 without a scene switch; the fader gets half a second before the texture
            // is built.
            StartCoroutine(UiController.ShowFader(2, isSwitchScene: false));
            yield return new WaitForSeconds(0.5f);

            var printTexture = GetPrintTexture();
            // A null texture skips the print, but the fader is still hidden and OnPrintEnd still
            // sent.
            if (printTexture != null)
            {
                PrintImage.Print(_editorMain.CharName, printTexture);
                Destroy(printTexture);
            }

            UiController.HideFader();
            _isRun = false;
            UiFsm.SendEvent("OnPrintEnd");
        }
        private IEnumerator Saveing()
        {
            StartCoroutine(UiController.ShowFader(2, isSwitchScene: false));
            yield return new WaitForSeconds(0.5f);

            var printTexture = GetPrintTexture();
            if (printTexture != null)
            {
                TextureUtils.SaveToGallery(printTexture, _editorMain.CharName, "Save print");
                Destroy(printTexture);
            }

            UiController.HideFader();
            _isRun = false;
            UiFsm.SendEvent("OnPrintEnd");
        }

        private Texture2D GetPrintTexture()
        {
            return _editorMain.Controller.GetPrintTexture(_isColored);
        }

        public override void OnBackPressed()
        {
            UiFsm.SendEvent("OnClosePressed");
        }
    }
}
