/*
 * Runs one mixing bath in the color editor. A color container dropped on the bath, or applied by
 * tapping it, either fills the empty bath or blends into the color already there. Whether the bath
 * holds a color is tracked only by whether _colorInBathGO is active, and CleanBath resets it to
 * white and hides it. Start must run before any drop or click, because it caches the bath's
 * container and subscribes to the drop event. Every color the bath takes is reported through
 * ColorChanged.
 */
using System;
using DRARITEC.Crafties.Audio;
using DRARITEC.Unity.Extensions;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    public class PanelColorBath : MonoBehaviour
    {
        /// <summary>
        /// Serves as both the bath's visible color and its filled flag: active means the bath holds
        /// a color.
        /// </summary>
        public GameObject _colorInBathGO;
        private PanelColorContainer _colorContainerInBath;
        /// <summary>
        /// Armed by ColorMixCondition. While true, a click on the bath applies
        /// _currentSelectedColorContainer, and a successful apply clears the flag.
        /// </summary>
        private bool _isCanColorMix;
        private PanelColorContainer _currentSelectedColorContainer;
        public event Action<Color> ColorChanged;

        private void Start()
        {
            UIEventListener.Get(gameObject).onDrop += OnDropOver;
            // The bath's own color object starts with its collider off, and CleanBath turns it off
            // again.
            _colorInBathGO.GetComponent<BoxCollider>().enabled = false;
            _colorContainerInBath = _colorInBathGO.GetComponent<PanelColorContainer>();
            _isCanColorMix = false;
        }

        private void OnDropOver(GameObject go, GameObject draggedObject)
        {
            // Only dragged objects that carry a PanelColorContainer count; any other drop is
            // ignored.
            if (draggedObject.GetComponent<PanelColorContainer>() != null)
            {
                ColorDroppedToBath(draggedObject);
                // Raises the bath container's onChangeColorContainer with its type once more after
                // Set/MixBathColor already did, so listeners end up treating the bath color as the
                // selected one.
                _colorContainerInBath.ColorContainerClick();
            }
        }

        /// <summary>
        /// The palette calls this to arm (state true) or disarm a tap-to-apply of the given
        /// container.
        /// </summary>
        public void ColorMixCondition(bool state, PanelColorContainer colorContainer)
        {
            _isCanColorMix = state;
            _currentSelectedColorContainer = colorContainer;
        }

        public void ColorDroppedToBath(GameObject newColorGO)
        {
            if (newColorGO.GetComponent<PanelColorContainer>() != null)
            {
                PanelColorContainer newColorContainer = newColorGO.GetComponent<PanelColorContainer>();
                // An active bath object means a color is already present, so the new one is
                // blended in; otherwise it becomes the first color.
                if (_colorInBathGO.activeSelf)
                {
                    MixBathColor(newColorContainer);
                }
                else
                {
                    SetBathColor(newColorContainer);
                }
            }
        }

        public void CleanBath()
        {
            _colorContainerInBath.SetColor(Color.white);
            _colorInBathGO.GetComponent<BoxCollider>().enabled = false;
            _colorInBathGO.SetActive(false);
        }

        /// <summary>
        /// There are three cases. A filled, unarmed bath selects its own color. A filled, armed
        /// bath blends the selected container, unless that container is Mix1 or Mix2. An empty,
        /// armed bath takes the selected color. Any other combination does nothing, and the
        /// selected container is read only when the bath is armed.
        /// </summary>
        public void ColorBathClick()
        {
            if (_colorInBathGO.activeSelf && !_isCanColorMix)
            {
                _colorContainerInBath.ColorContainerClick();
            }
            else if (_colorInBathGO.activeSelf && _isCanColorMix &&
                     _currentSelectedColorContainer._type != ColorType.Mix1 &&
                     _currentSelectedColorContainer._type != ColorType.Mix2)
            {
                MixBathColor(_currentSelectedColorContainer);
                _isCanColorMix = false;
            }
            else if (!_colorInBathGO.activeSelf && _isCanColorMix)
            {
                SetBathColor(_currentSelectedColorContainer);
                _isCanColorMix = false;
            }
        }

        private void SetBathColor(PanelColorContainer newColorContainer)
        {
            _colorInBathGO.SetActive(true);
            // _color is stored before ColorContainerClick so listeners that read it get the new
            // value. SetColor then repaints the sprite and its marker.
            _colorContainerInBath._color = newColorContainer._color;
            _colorContainerInBath.ColorContainerClick();
            _colorContainerInBath.SetColor(newColorContainer._color);
            NotifyColorChanged(newColorContainer._color);
        }

        private void MixBathColor(PanelColorContainer newColorContainer)
        {
            // Blends the bath's current color with the incoming one and stores the result back, so
            // each later drop mixes into the accumulated color.
            Color mixedColor = ColorBlender.ColorBlender.Blend(_colorContainerInBath._color, newColorContainer._color);
            _colorContainerInBath._color = mixedColor;
            _colorContainerInBath.ColorContainerClick();
            _colorContainerInBath.SetColor(mixedColor);
            Sound.PaintMix.Play();
            NotifyColorChanged(mixedColor);
        }

        private void NotifyColorChanged(Color color)
        {
            // Copying the delegate to a local keeps a handler removed between the null check and
            // the call from causing a null invocation.
            var colorChanged = ColorChanged;
            if (colorChanged != null)
            {
                colorChanged(color);
            }
        }
    }
}
