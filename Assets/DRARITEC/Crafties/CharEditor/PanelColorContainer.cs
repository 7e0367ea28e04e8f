/*
 * Represents one color swatch. Init caches the swatch's sprite color in _color, gives the button
 * that color in every state, and stores the GameObject that SetState and SetColor rely on, so Init
 * must run first. Selection is shown by a child named "Active" that is toggled and tinted. A click
 * raises onChangeColorContainer with the swatch's ColorType.
 */
using System;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    [Serializable]
    public class PanelColorContainer : MonoBehaviour
    {
        public ColorType _type;

        [HideInInspector]
        public GameObject _colorGameObject;

        [HideInInspector]
        public Color _color;

        public event Action<ColorType> onChangeColorContainer;

        public void Init()
        {
            _colorGameObject = gameObject;
            _color = _colorGameObject.GetComponent<UISprite>().color;
            var but = _colorGameObject.GetComponent<UIButton>();
            // All four button states get the same color, so hovering or pressing never tints the
            // swatch.
            but.defaultColor = _color;
            but.hover = _color;
            but.pressed = _color;
            but.disabledColor = _color;
        }

        public void SetState(bool value)
        {
            // Enumerating a Transform visits only direct children, so a marker named "Active"
            // deeper in the hierarchy is not toggled.
            foreach (Transform child in _colorGameObject.transform)
            {
                if (child.gameObject.name == "Active")
                {
                    child.gameObject.SetActive(value);
                    child.gameObject.GetComponent<UISprite>().color = _color;
                }
            }
        }

        /// <summary>
        /// Updates _color, the swatch sprite and the marker, but not the UIButton state colors set
        /// in Init.
        /// </summary>
        public void SetColor(Color color)
        {
            _color = color;
            _colorGameObject.GetComponent<UISprite>().color = color;
            foreach (Transform child in _colorGameObject.transform)
            {
                if (child.gameObject.name == "Active")
                {
                    child.gameObject.GetComponent<UISprite>().color = color;
                }
            }
        }

        /// <summary>
        /// Invokes the event directly, so a handler must be subscribed before this is called.
        /// </summary>
        public void ColorContainerClick()
        {
            onChangeColorContainer(_type);
        }
    }
}
