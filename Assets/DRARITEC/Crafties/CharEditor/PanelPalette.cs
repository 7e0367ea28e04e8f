/*
 * Runs the palette panel. It binds the containers in _colorsGoList, tracks which one is current,
 * and reports selections through OnChangeColor; a press on any swatch raises OnDragColor. Two
 * baths report their changes, which reveals the clear button; ClearBaths empties both baths and
 * reselects DefaultColorType. Update destroys a dragged object under _dragDropRoot once a touch
 * leaves the palette's sphere collider. It does this by projecting the touch through the injected
 * UI camera onto a plane at the panel's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.UserInput;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Touch = DRARITEC.Crafties.UserInput.Touch;

namespace DRARITEC.Crafties.CharEditor
{
    public class PanelPalette : SceneObject
    {
        [SerializeField]
        private List<GameObject> _colorsGoList;

        [SerializeField]
        private GameObject _bathL;

        [SerializeField]
        private GameObject _bathR;

        [SerializeField]
        private GameObject _palette;

        [SerializeField]
        private GameObject _dragDropRoot;

        [SerializeField]
        private UIButton _buttonClear;

        [Space(10)]
        [SerializeField]
        private ColorType DefaultColorType;

        private List<PanelColorContainer> _colors;
        /// <summary>
        /// Holds the last container matched by SetInnerColor and is null until something is
        /// selected; GetCurrentColor then falls back to the default.
        /// </summary>
        private PanelColorContainer _currentContainer;

        private SphereCollider _paletteCollider;
        private Plane _plane;

        [UnityDI.Dependency("UICamera")]
        public Camera Camera { private get; set; }

        [UnityDI.Dependency]
        public IInputController Input { private get; set; }

        public event Action<Color> OnChangeColor;

        public event Action OnDragColor;

        public override void Awake()
        {
            base.Awake();
            // Every GameObject in _colorsGoList is expected to carry a PanelColorContainer, which
            // is initialized and wired here.
            _colors = _colorsGoList.Select(go => go.GetComponent<PanelColorContainer>()).ToList();
            foreach (PanelColorContainer colorContainer in _colors)
            {
                colorContainer.Init();
                colorContainer.onChangeColorContainer += PaletteOnChangeColorContainer;
                UIEventListener.Get(colorContainer._colorGameObject).onPress += OnPress;
            }
            _paletteCollider = _palette.GetComponent<SphereCollider>();
            // A plane facing along the Z axis through the panel, used by ScreenToWorld to turn
            // touch positions into world points.
            _plane = new Plane(Vector3.forward, gameObject.transform.position);
            _bathL.GetComponent<PanelColorBath>().ColorChanged += OnColorChangedInBath;
            _bathR.GetComponent<PanelColorBath>().ColorChanged += OnColorChangedInBath;
            // The clear button stays hidden until a bath reports a color change.
            _buttonClear.gameObject.SetActive(false);
        }

        private void OnPress(GameObject go, bool state)
        {
            // Fires only on press-down (state true), not on release.
            if (state && OnDragColor != null)
                OnDragColor();
        }

        private void PaletteOnChangeColorContainer(ColorType type)
        {
            SetColor(type);
        }

        /// <summary>
        /// Clears every marker first so only the newly chosen type is marked. If no container has
        /// that type, _currentContainer keeps its previous value, and that value's color is
        /// reported.
        /// </summary>
        private void SetColor(ColorType type)
        {
            DisableAllColors();
            SetInnerColor(type);
            if (OnChangeColor != null)
                OnChangeColor(_currentContainer._color);
        }

        public void SetCurrentColor()
        {
            SetInnerColor(_currentContainer._type);
        }

        public Color GetCurrentColor()
        {
            if (_currentContainer == null)
            {
                // Selects a color lazily the first time one is requested before any selection.
                SetDefaultColor();
            }
            return _currentContainer._color;
        }

        public void SetDefaultColor()
        {
            DisableAllColors();
            // Always selects Red, independent of the DefaultColorType field that ClearBaths uses.
            SetInnerColor(ColorType.Red);
        }

        private void SetInnerColor(ColorType type)
        {
            // The loop does not break. If several containers share a type, all of them get their
            // marker on and the last one becomes current.
            foreach (PanelColorContainer colorContainer in _colors)
            {
                if (colorContainer._type != type)
                    continue;
                _currentContainer = colorContainer;
                _currentContainer.SetState(true);
            }
        }

        public void DisableAllColors()
        {
            foreach (PanelColorContainer colorContainer in _colors)
            {
                colorContainer.SetState(false);
            }
        }

        /// <summary>
        /// Does nothing when no container is current. Mix1 and Mix2 containers always disarm both
        /// baths, so a bath color is never applied onto a bath by tapping.
        /// </summary>
        public void ChangeColorMixCondition(bool state)
        {
            if (_currentContainer != null)
            {
                if (_currentContainer._type != ColorType.Mix1 && _currentContainer._type != ColorType.Mix2)
                {
                    _bathL.GetComponent<PanelColorBath>().ColorMixCondition(state, _currentContainer);
                    _bathR.GetComponent<PanelColorBath>().ColorMixCondition(state, _currentContainer);
                }
                else
                {
                    _bathL.GetComponent<PanelColorBath>().ColorMixCondition(false, _currentContainer);
                    _bathR.GetComponent<PanelColorBath>().ColorMixCondition(false, _currentContainer);
                }
            }
        }

        public void Update()
        {
            if(Input.Touches.Count() == 0)
                return;

            foreach (Touch t in Input.Touches)
            {
                if(t == null)
                    continue;
                // Destroy is deferred to the end of the frame. Several touches outside the palette
                // in one frame therefore all target the same first child.
                if (!_paletteCollider.bounds.Contains(ScreenToWorld(t.Position)) &&
                    _dragDropRoot.transform.childCount > 0)
                {
                    Destroy(_dragDropRoot.transform.GetChild(0).gameObject);
                }
            }
        }

        public void ClearBaths()
        {
            _bathL.GetComponent<PanelColorBath>().CleanBath();
            _bathR.GetComponent<PanelColorBath>().CleanBath();
            // SetColor raises OnChangeColor, and OnDragColor then has the tool panel re-enable its
            // current tool.
            SetColor(DefaultColorType);
            if (OnDragColor != null)
                OnDragColor();
            Sound.EditorDrop.Play();
            _buttonClear.gameObject.SetActive(false);
        }

        private void OnColorChangedInBath(Color color)
        {
            _buttonClear.gameObject.SetActive(true);
        }

        private Vector3 ScreenToWorld(Vector2 pos)
        {
            // Raycast supplies the distance along the ray to _plane, and GetPoint at that distance
            // is the touch's world position.
            var ray = Camera.ScreenPointToRay(pos);
            float distance;
            _plane.Raycast(ray, out distance);
            return ray.GetPoint(distance);
        }
    }
}
