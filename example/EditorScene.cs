using System;
using System.Collections.Generic;
using System.Linq;
using CharEditor;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.CharEditor;
using DRARITEC.Crafties.Permissions;
using DRARITEC.Crafties.UI;
using UnityEngine;
using static Example.BootScene;

namespace Example
{
    /// <summary>
    /// The character editor scene, as the Unity scene holds it: "CharacterEditor" with the editor's
    /// brain, its panels (tools, tiles, palette with two baths), the drawing area and the character
    /// model; the character carousel; and the prefabs (strokes, tiles, the photo camera's UI, the
    /// album's tile, the print popup) under an inactive "EditorPrefabs". The editor stands where the
    /// UI camera (perspective, 60°) sees one world unit above and below its centre, as NGUI's
    /// orthographic UI camera does, and is scaled as UIRoot scales the UI: one UI unit is one screen
    /// pixel from the screen's centre.
    /// </summary>
    public static class EditorScene
    {
        public const string Name = "CharEditor";

        /// <summary>The characters of the carousel, named as the purchase table names them, in the scene's own order (by name);
        /// CharSelector sorts them as the boot scene lists them.</summary>
        static readonly string[] Characters = { "CHA_Bear", "CHA_Catohare", "CHA_Fox", "CHA_Frog", "CHA_Mole", "CHA_Pack1", "CHA_Pack2" };

        /// <summary>The palette's swatches.</summary>
        static readonly Dictionary<ColorType, Color> Paints = new Dictionary<ColorType, Color>
        {
            { ColorType.Red, Color.red }, { ColorType.Yellow, new Color(1, 1, 0) }, { ColorType.Blue, Color.blue },
        };

        static GameObject _prefabs;

        /// <summary>A prefab of the scene, e.g. the "PrintPanelPopup" the UI state machine shows.</summary>
        public static GameObject Prefab(string name)
        {
            return BootScene.Prefab(_prefabs, name);
        }

        public static void Build()
        {
            _prefabs = new GameObject("EditorPrefabs");
            _prefabs.SetActive(false);
            var go = new GameObject("CharacterEditor", typeof(TextureEditor), typeof(PanelTiles), typeof(PanelTools), typeof(PanelPalette),
                typeof(EditorMain), typeof(AndroidPermissionHelper));
            go.transform.position = new Vector3(0, 0, Mathf.Sqrt(3));
            go.transform.localScale = Vector3.one * (2f / 720);

            var editor = go.GetComponent<TextureEditor>();
            var area = Make("Canvas", go, typeof(UIWidget)).GetComponent<UIWidget>();
            area.width = area.height = 256;
            BootScene.Set(editor, "_attachRoot", area.gameObject);
            var model = Make("Character", go, new Vector2(450, 0), typeof(UITexture)).GetComponent<UITexture>();
            model.width = model.height = 256;
            BootScene.Set(editor, "_character", model);
            BootScene.Set(editor, "_outlines", Characters.Select(Outline).ToArray());
            BootScene.Set(editor, "_penPrefab", Stroke("PenStroke", 16, Color.white));
            BootScene.Set(editor, "_eraserPrefab", Stroke("EraserStroke", 32, Color.white));
            var tiles = new[] { Color.green, Color.blue };
            BootScene.Set(editor, "_tilePrefabs", tiles.Select((c, i) => Tile("Tile" + i, 64, 64, Picture(c))).ToArray());
            BootScene.Set(editor, "_photoAlbumTilePrefab", Tile("AlbumTile", 100, 100, null));
            BootScene.Set(editor, "_photoCameraUiPrefab", PhotoCameraUi());

            var tools = Enum.GetValues(typeof(ToolType)).Cast<ToolType>()
                .Select((type, i) => Tool(go, type, new Vector2(-560, 200 - 100 * i))).ToList();
            BootScene.Set(go.GetComponent<PanelTools>(), "_tools", tools);
            BootScene.Set(go.GetComponent<PanelTiles>(), "_tilesGoList", tiles.Select((c, i) => TileButton(go, (TileType)i, new Vector2(-400, 150 - 150 * i))).ToList());
            Palette(go);
            CharSelector();
            PrintPanelPopup();
        }

        /// <summary>A black frame, clear inside, named after the character.</summary>
        static Texture2D Outline(string character)
        {
            var texture = new Texture2D(64, 64) { name = character };
            texture.SetPixels(Enumerable.Range(0, 64 * 64).Select(i => i % 64 < 2 || i % 64 > 61 || i / 64 < 2 || i / 64 > 61 ? Color.black : Color.clear).ToArray());
            texture.Apply();
            return texture;
        }

        static Texture2D Picture(Color color)
        {
            var texture = new Texture2D(4, 4);
            texture.SetPixels(Enumerable.Repeat(color, 16).ToArray());
            texture.Apply();
            return texture;
        }

        static GameObject Stroke(string name, int size, Color color)
        {
            var sprite = Make(name, _prefabs, typeof(UISprite)).GetComponent<UISprite>();
            sprite.width = sprite.height = size;
            sprite.color = color;
            return sprite.gameObject;
        }

        /// <summary>A picture that is dragged, with the shaders it swaps while dragged.</summary>
        static GameObject Tile(string name, int width, int height, Texture picture, GameObject parent = null)
        {
            var go = Make(name, parent ?? _prefabs, typeof(UITexture), Internal("CharEditor.TileShaderAssistant"));
            var texture = go.GetComponent<UITexture>();
            texture.width = width;
            texture.height = height;
            texture.mainTexture = picture;
            var shaders = go.GetComponent(Internal("CharEditor.TileShaderAssistant"));
            BootScene.Set(shaders, "_defaultShader", Shader.Find("Unlit/Transparent Colored"));
            BootScene.Set(shaders, "_dragShader", Shader.Find("Unlit/Transparent Colored Drag"));
            return go;
        }

        /// <summary>The camera's preview, turned into a tile by the shot, and its two buttons.</summary>
        static GameObject PhotoCameraUi()
        {
            var go = Make("PhotoCameraUI", _prefabs, Internal("CharEditor.PhotoCameraView"));
            var photo = Tile("Photo", 128, 128, null, go);
            photo.AddComponent(Internal("CharEditor.PhotoTexture"));
            var view = (MonoBehaviour)go.GetComponent(Internal("CharEditor.PhotoCameraView"));
            Button(go, "ShotButton", view, "OnShotButtonPressed");
            Button(go, "BackButton", view, "OnBackButtonPressed");
            return go;
        }

        static PanelToolContainer Tool(GameObject editor, ToolType type, Vector2 position)
        {
            var go = Make(type.ToString(), editor, position, typeof(UISprite), typeof(PanelToolContainer));
            Make("Active", go, typeof(UISprite));
            var tool = go.GetComponent<PanelToolContainer>();
            BootScene.Set(tool, "_type", type);
            BootScene.Set(tool, "_disableColor", Color.gray);
            BootScene.Set(tool, "_selectToolOffset", 40f);
            BootScene.Set(tool, "_timeSetActive", 0.2f);
            BootScene.Set(tool, "_sliderChangeValue", 0.5f);
            var slider = Make("Slider", go, typeof(UISlider)).GetComponent<UISlider>();
            slider.onChange.Add(new EventDelegate(tool, "OnValueChanged"));
            BootScene.Set(tool, "_slider", slider);
            BootScene.Set(tool, "_EnableSound", Sound.ButtonOrigPlay);
            return tool;
        }

        static GameObject TileButton(GameObject editor, TileType type, Vector2 position)
        {
            var go = Make(type.ToString(), editor, position, typeof(PanelTileContainer));
            go.GetComponent<PanelTileContainer>()._tileType = type;
            Make("Picture", go, typeof(UITexture)).GetComponent<UITexture>().depth = 3;
            return go;
        }

        /// <summary>The swatches of Paints, the two baths with their Clear button, below the drawing area.</summary>
        static void Palette(GameObject editor)
        {
            var palette = editor.GetComponent<PanelPalette>();
            var go = Make("Palette", editor, new Vector2(0, -300), typeof(SphereCollider));
            go.GetComponent<SphereCollider>().radius = 350;
            var colors = Paints.Select((p, i) => Swatch(go, p.Key, p.Value, new Vector2(-250 + 70 * i, 0))).ToList();
            BootScene.Set(palette, "_bathL", Bath(go, "BathL", ColorType.Mix1, 50, colors));
            BootScene.Set(palette, "_bathR", Bath(go, "BathR", ColorType.Mix2, 150, colors));
            BootScene.Set(palette, "_colorsGoList", colors);
            BootScene.Set(palette, "_palette", go);
            BootScene.Set(palette, "_dragDropRoot", Make("DragDropRoot", go));
            BootScene.Set(palette, "_buttonClear", Button(go, "ClearButton", palette, "ClearBaths").GetComponent<UIButton>());
        }

        /// <summary>A colour to click or drag; its "Active" child marks it chosen.</summary>
        static GameObject Swatch(GameObject parent, ColorType type, Color color, Vector2 position)
        {
            var go = Make(type.ToString(), parent, position, typeof(UISprite), typeof(UIButton), typeof(BoxCollider), typeof(PanelColorContainer));
            go.GetComponent<UISprite>().color = color;
            var container = go.GetComponent<PanelColorContainer>();
            container._type = type;
            go.GetComponent<UIButton>().onClick.Add(new EventDelegate(container, "ColorContainerClick"));
            Make("Active", go, typeof(UISprite)).SetActive(false);
            return go;
        }

        /// <summary>A bath that colours are dropped on or poured into by a click; its colour, hidden while empty, is a swatch too.</summary>
        static GameObject Bath(GameObject parent, string name, ColorType type, float x, List<GameObject> colors)
        {
            var go = Make(name, parent, new Vector2(x, 0), typeof(UISprite), typeof(UIButton), typeof(BoxCollider), typeof(PanelColorBath));
            var bath = go.GetComponent<PanelColorBath>();
            go.GetComponent<UIButton>().onClick.Add(new EventDelegate(bath, "ColorBathClick"));
            var color = Swatch(go, type, Color.white, Vector2.zero);
            color.SetActive(false);
            bath._colorInBathGO = color;
            colors.Add(color);
            return go;
        }

        /// <summary>
        /// The carousel: one entry per character (a click sends its event to the UI state machine),
        /// opened or locked; arrows step it; the panel slides in from the left.
        /// </summary>
        static void CharSelector()
        {
            var go = new GameObject("CharSelector", Internal("CharEditor.CharSelector"));
            var selector = go.GetComponent(Internal("CharEditor.CharSelector"));
            var panel = Make("Panel", go, typeof(ButtonScrollView));
            var view = Make("ScrollView", panel, typeof(UIScrollView));
            var grid = Make("Grid", view, typeof(UIGrid), typeof(UICenterOnChild), typeof(UIWrapContent));
            grid.GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
            grid.GetComponent<UIWrapContent>().itemSize = 300;
            foreach (var character in Characters)
            {
                var entry = Make(character, grid, typeof(UIButton), typeof(FSMClickSenderString));
                Make("Opened", entry);
                Make("Locked", entry);
            }
            var scroll = panel.GetComponent<ButtonScrollView>();
            scroll._scrollViewGrid = grid.GetComponent<UICenterOnChild>();
            scroll._scrollView = view.GetComponent<UIScrollView>();
            Button(panel, "LeftButton", scroll, "ScrollToLeftClick");
            Button(panel, "RightButton", scroll, "ScrollToRightClick");
            BootScene.Set(selector, "_grid", grid.GetComponent<UIGrid>());
            BootScene.Set(selector, "_centerOnChild", grid.GetComponent<UICenterOnChild>());
            BootScene.Set(selector, "_wrapContent", grid.GetComponent<UIWrapContent>());
            BootScene.Set(selector, "_unlockCharFX", Make("UnlockCharFX", _prefabs));
            BootScene.Set(selector, "_closeButton", Make("CloseButton", go, typeof(UIButton)));
            BootScene.Set(selector, "_panel", panel);
            BootScene.Set(selector, "_from", new Vector3(-1280, 0, 0));
            BootScene.Set(selector, "_duration", 0.5f);
        }

        /// <summary>
        /// The print popup, which the UI state machine shows: the plate choice ("Center"), the
        /// screen's shade ("Fade") and the print or save choice ("ButtonsPopup"), each sliding in.
        /// </summary>
        static void PrintPanelPopup()
        {
            var go = Make("PrintPanelPopup", _prefabs, typeof(PrintPanelPopup));
            var popup = go.GetComponent<PrintPanelPopup>();
            foreach (var part in new[] { "Center", "Fade", "ButtonsPopup" })
            {
                var tween = Make(part, go, typeof(UISprite), typeof(TweenPosition)).GetComponent<TweenPosition>();
                tween.from = new Vector3(0, -720, 0);
                tween.duration = 0.3f;
                tween.enabled = false;
            }
            var buttons = go.transform.Find("ButtonsPopup").gameObject;
            Button(buttons, "PrintButton", popup, "Print");
            Button(buttons, "SaveButton", popup, "Save");
        }
    }
}
