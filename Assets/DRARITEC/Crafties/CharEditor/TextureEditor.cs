using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.Statistics;
using DRARITEC.Crafties.UserInput;
using TORROZO.Crafties.CharEditor;
using UnityDI;
using UnityDI.SceneObjectBinding;
using UnityEngine;

namespace DRARITEC.Crafties.CharEditor
{
    /// <summary>
    /// The editor's brain on "CharacterEditor": builds the tools, follows the tool, tile and colour
    /// panels, feeds touches to the active tool and keeps the painted character texture.
    /// </summary>
    public class TextureEditor : SceneObject
    {
        /// <summary>
        /// The drawing area: strokes and tiles are placed under it, and its widget gives the size of
        /// the picture in UI units, centred on it.
        /// </summary>
        [SerializeField]
        private GameObject _attachRoot;

        [SerializeField]
        private GameObject _penPrefab;

        [SerializeField]
        private GameObject _eraserPrefab;

        /// <summary>
        /// Indexed by TileType.
        /// </summary>
        [SerializeField]
        private GameObject[] _tilePrefabs;

        [SerializeField]
        private GameObject _photoCameraUiPrefab;

        [SerializeField]
        private GameObject _photoAlbumTilePrefab;

        /// <summary>
        /// The character model, which shows the painted texture.
        /// </summary>
        [SerializeField]
        private UITexture _character;

        /// <summary>
        /// Each character's outline, named after the character; transparent where it is painted.
        /// </summary>
        [SerializeField]
        private Texture2D[] _outlines;

        private readonly List<ITextureEditorTool> _tools = new List<ITextureEditorTool>();
        private ITextureEditorTool _tool;
        private Texture2D _outline;
        private Color[] _outlinePixels;
        private Texture2D _texture;
        private bool _modified;
        private bool _colorDragged;
        private Plane _plane;

        [Dependency]
        public PanelTools PanelTools { private get; set; }

        [Dependency]
        public PanelTiles PanelTiles { private get; set; }

        [Dependency]
        public PanelPalette PanelPalette { private get; set; }

        [Dependency]
        public IInputController Input { private get; set; }

        [Dependency]
        public StatsCollector StatsCollector { private get; set; }

        [Dependency("UICamera")]
        public Camera Camera { private get; set; }

        public void Start()
        {
            _plane = new Plane(Vector3.forward, _attachRoot.transform.position);

            var eraser = new Brush(_eraserPrefab, _attachRoot, ToolType.Eraser);
            // The eraser paints with its own sprite's colour, the paper's.
            eraser.SetColor(_eraserPrefab.GetComponent<UISprite>().color);
            _tools.Add(new Brush(_penPrefab, _attachRoot, ToolType.Pen));
            _tools.Add(eraser);
            _tools.Add(new TilesTool(_tilePrefabs, _attachRoot));
            _tools.Add(new PhotoCameraController(_photoCameraUiPrefab, _attachRoot));
            _tools.Add(new PhotoAlbum(_photoAlbumTilePrefab, _attachRoot));
            foreach (var tool in _tools)
            {
                var modifiedTool = tool;
                tool.Modified += () => OnModified(modifiedTool);
            }

            PanelTools.OnChangeTool += OnChangeTool;
            PanelTiles.OnChangeTile += OnChangeTile;
            PanelPalette.OnChangeColor += OnChangeColor;
            PanelPalette.OnDragColor += OnDragColor;
            PanelTools.SetDefaultTool();
        }

        public void OnDestroy()
        {
            PanelTools.OnChangeTool -= OnChangeTool;
            PanelTiles.OnChangeTile -= OnChangeTile;
            PanelPalette.OnChangeColor -= OnChangeColor;
            PanelPalette.OnDragColor -= OnDragColor;
            if (_tool != null)
                _tool.Deactivate();
        }

        /// <summary>
        /// Starts painting the character: its outline, a new texture on the model.
        /// </summary>
        public void SetCharacter(string charName)
        {
            _outline = _outlines.First(o => o.name == charName);
            _outlinePixels = _outline.GetPixels();
            _texture = new Texture2D(_outline.width, _outline.height);
            _character.mainTexture = _texture;
            _modified = true;
            StatsCollector.EditorCharacterSelected(charName);
        }

        public void Update()
        {
            var touches = Input.Touches.Where(t => t != null).ToArray();
            // A finger that pressed a colour swatch drags the colour, not the tool.
            if (touches.Length == 0)
                _colorDragged = false;
            if (_tool != null && !_colorDragged)
            {
                // A tool reports its strokes and new tiles, not a tile it moves, turns or scales: that shows as a
                // changed place.
                var places = Places();
                _tool.Interact(touches.Select(t => new Touch3D
                {
                    Touch = t,
                    From = ScreenToWorld(t.Position - t.DeltaPosition),
                    To = ScreenToWorld(t.Position)
                }).ToArray());
                _modified |= !places.SequenceEqual(Places());
            }

            if (_modified && _texture != null)
            {
                _modified = false;
                Render(_texture, true);
            }
        }

        /// <summary>
        /// The picture to print or save, with its colours or as an outline; null while there is
        /// nothing to render. The caller destroys it after use.
        /// </summary>
        public Texture2D GetPrintTexture(bool colored)
        {
            if (_outline == null)
                return null;
            var texture = new Texture2D(_outline.width, _outline.height);
            Render(texture, colored);
            return texture;
        }

        private void OnChangeTool(ToolType toolType)
        {
            // The panel announces the current tool again when a colour is dragged.
            if (_tool != null && _tool.ToolType == toolType)
                return;
            SetTool(toolType);
            // The tiles tool starts with the tile chosen on the tiles panel.
            if (toolType != ToolType.Tiles)
                _tool.Activate(null);
            StatsCollector.EditorToolSelected(toolType);
        }

        private void OnChangeTile(TileType tileType, Transform tileButton)
        {
            if (_tool == null || _tool.ToolType != ToolType.Tiles)
                SetTool(ToolType.Tiles);
            _tool.Activate(tileButton, (int)tileType);
            StatsCollector.EditorTextureSelected();
        }

        private void SetTool(ToolType toolType)
        {
            if (_tool != null)
                _tool.Deactivate();
            _tool = _tools.First(t => t.ToolType == toolType);
            if (toolType != ToolType.Eraser)
                _tool.SetColor(PanelPalette.GetCurrentColor());
        }

        private void OnChangeColor(Color color)
        {
            if (_tool != null && _tool.ToolType != ToolType.Eraser)
                _tool.SetColor(color);
            // A chosen colour can be poured into a bath with the next click on it.
            PanelPalette.ChangeColorMixCondition(true);
        }

        private void OnDragColor()
        {
            _colorDragged = true;
        }

        private void OnModified(ITextureEditorTool tool)
        {
            _modified = true;
            if (tool.ToolType == ToolType.PhotoCamera)
                StatsCollector.EditorPhotoUsed();
            else if (tool.ToolType == ToolType.PhotoAlbum)
                StatsCollector.EditorPhotoLibUsed();
        }

        private Matrix4x4[] Places()
        {
            return _attachRoot.GetComponentsInChildren<Transform>().Select(t => t.localToWorldMatrix).ToArray();
        }

        private Vector3 ScreenToWorld(Vector2 position)
        {
            var ray = Camera.ScreenPointToRay(position);
            float distance;
            _plane.Raycast(ray, out distance);
            return ray.GetPoint(distance);
        }

        /// <summary>
        /// Draws the picture as the editor's camera sees it: white paper, the strokes and tiles by
        /// depth (in placing order within a depth), then the outline on top.
        /// </summary>
        private void Render(Texture2D target, bool colored)
        {
            int width = target.width, height = target.height;
            var pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
            if (colored)
            {
                var area = _attachRoot.GetComponent<UIWidget>();
                foreach (var widget in _attachRoot.GetComponentsInChildren<UIWidget>().Where(w => w != area).OrderBy(w => w.depth))
                    Draw(widget, pixels, width, height, area);
            }

            var outline = _outlinePixels;
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Color.Lerp(pixels[i], outline[i], outline[i].a);
            target.SetPixels(pixels);
            target.Apply();
        }

        private void Draw(UIWidget widget, Color[] pixels, int width, int height, UIWidget area)
        {
            var uiTexture = widget as UITexture;
            // NGUI draws nothing for a texture widget without an image, such as a photo shot with no camera.
            if (uiTexture != null && uiTexture.mainTexture == null)
                return;
            var texture = uiTexture != null ? uiTexture.mainTexture as Texture2D : null;
            // Points of the area in the widget's space: origin plus x and y steps of one pixel.
            var origin = ToWidget(widget, -area.width / 2f, -area.height / 2f);
            var stepX = ToWidget(widget, -area.width / 2f + (float)area.width / width, -area.height / 2f) - origin;
            var stepY = ToWidget(widget, -area.width / 2f, -area.height / 2f + (float)area.height / height) - origin;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    var p = origin + stepX * (x + 0.5f) + stepY * (y + 0.5f);
                    float u = p.x / widget.width + 0.5f, v = p.y / widget.height + 0.5f;
                    if (u < 0 || u >= 1 || v < 0 || v >= 1)
                        continue;
                    var color = widget.color;
                    if (texture != null)
                        color *= texture.GetPixel((int)(u * texture.width), (int)(v * texture.height));
                    pixels[y * width + x] = Color.Lerp(pixels[y * width + x], color, color.a);
                }
            }
        }

        private Vector3 ToWidget(UIWidget widget, float x, float y)
        {
            return widget.transform.InverseTransformPoint(_attachRoot.transform.TransformPoint(new Vector3(x, y, 0)));
        }
    }
}
