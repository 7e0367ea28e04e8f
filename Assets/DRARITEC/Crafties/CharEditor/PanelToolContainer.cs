/*
 * Drives one tool button. Enabling slides it right by _selectToolOffset over _timeSetActive,
 * whitens its sprite, tints its "Active" child with the given color, sets the slider to 1 and
 * plays _EnableSound; Disable reverses this. _state guards both methods, so repeated calls do not
 * restart tweens. A click, or a slider drag past _sliderChangeValue, raises Activated only while
 * the tool is disabled, leaving the choice to enable it to the owner. Init must run before any
 * other method.
 */
using System;
using DRARITEC.Crafties.Audio;
using DRARITEC.Unity.Extensions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DRARITEC.Crafties.CharEditor
{
    public class PanelToolContainer : MonoBehaviour
    {
        [SerializeField]
        private ToolType _type;
        [SerializeField]
        private Color _disableColor;
        [SerializeField]
        private float _selectToolOffset;
        [SerializeField]
        private float _timeSetActive;
        [SerializeField]
        private float _sliderChangeValue;
        [SerializeField]
        private UISlider _slider;
        [SerializeField]
        private Sound _EnableSound;

        private UISprite _activeSprite;
        private bool _state;
        private Vector3 _initialPos;
        private Vector3 _shiftPos;

        public event Action<ToolType> Activated;

        public ToolType Type
        {
            get { return _type; }
        }

        public bool State
        {
            get { return _state; }
        }

        public void Init()
        {
            GameObject activeGO = gameObject.FindChild("Active");
            if (activeGO != null)
               _activeSprite = activeGO.GetComponent<UISprite>();
            // Positions are captured once here, so moving the button after Init makes Disable
            // tween back to the old spot.
            _initialPos = transform.localPosition;
            // For example, a local x of 100 with an offset of 20 gives a shifted x of 120 and an
            // unchanged y and z.
            _shiftPos = _initialPos.SetX(_initialPos.x + _selectToolOffset);
            _state = false;
            _slider.value = 0f;
        }

        public void Enable(Color color)
        {
            if(_state)
                return;
            TweenPosition.Begin(gameObject, _timeSetActive, _shiftPos);
            gameObject.GetComponent<UISprite>().color = Color.white;
            if (_activeSprite != null)
               _activeSprite.color = color;
            _state = true;
            _slider.value = 1;
            _EnableSound.Play();
        }

        public void Disable()
        {
            // The disabled color is applied before the state check, so DisableAllTools greys every
            // tool, including ones that are already off.
            gameObject.GetComponent<UISprite>().color = _disableColor;
            if (!_state)
                return;
            if (_activeSprite != null)
                _activeSprite.color = Color.clear;
            TweenPosition.Begin(gameObject, _timeSetActive, _initialPos);
            _state = false;
            _slider.value = 0;
        }
        
        public void OnClick()
        {
            if (!_state && Activated != null)
                Activated(_type);
        }

        public void SetColor(Color color)
        {
            // Tweens the marker over 0.3 seconds, and only while the tool is enabled.
            if (_activeSprite != null && _state)
                TweenColor.Begin(_activeSprite.gameObject, 0.3f, color);
        }

        public void OnValueChanged()
        {
            // With _sliderChangeValue 0.5, dragging a disabled tool's slider to 0.6 raises
            // Activated. Once the tool is enabled, further slider moves raise nothing.
            if(_slider.value <= _sliderChangeValue || _state || Activated == null)
                return;
            Activated(_type);
        }
    }
}
