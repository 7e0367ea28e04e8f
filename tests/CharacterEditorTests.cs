/*
 * Every test begins on a new device with the game started, opens the editor scene and drives it
 * through its helpers. Fingers and Release set the host's touches and run one frame each, so their
 * effects can be checked at once; Stroke is one finger down, moved and lifted. The helpers read
 * the results: At reads the character texture, Fsm the UI state machine's events, Hits the
 * analytics events and EngineHost.PlayedClips the sounds played. A touch point gets (640, 360)
 * added to reach the screen, so point (0, 0) lands at screen (640, 360). At maps a point to a
 * texture pixel as (x + 128) / 4, so x = -60 gives pixel column 17 and x = -128 gives column 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DRARITEC.Crafties;
using DRARITEC.Crafties.CharEditor;
using DRARITEC.Crafties.InApp;
using DRARITEC.Crafties.NodeCanvasHelper;
using DRARITEC.Crafties.Permissions;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.UI;
using Example;
using NodeCanvas.StateMachines;
using Prime31;
using Stubs.JavaSdk;
using Stubs.MobileNativePopups;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The character editor scene, loaded as the UI state machine loads it: the player's fingers through the
    /// input pipeline, NGUI clicks by the host. Points are in UI units from the drawing area's centre, which are screen
    /// pixels from the screen's centre; the 256-unit area is painted on the character's 64-pixel texture.</summary>
    public class CharacterEditorTests : IDisposable
    {
        public CharacterEditorTests()
        {
            // The device is reset before the game starts, so no purchases, prefs or gallery files
            // are left from an earlier test.
            Boot.NewDevice();
            Boot.StartGame();
        }

        public void Dispose()
        {
            // Only the print test sets the API level; the variable is cleared here so later tests
            // run without it.
            Environment.SetEnvironmentVariable("ANDROID_API_LEVEL", null);
            EngineHost.Quit();
        }

        static T Resolve<T>(string name = null) => SceneObject.Builder.Resolve<T>(name);
        /// <summary>
        /// The live list of (Name, Value) pairs UiFsm sent. Tests look at its last entry, or count
        /// the entries past a saved size, as Answer does.
        /// </summary>
        static List<(string Name, object Value)> Fsm => Resolve<FSMOwner>("UiFsm").SentEvents;
        /// <summary>
        /// Hits keeps only the analytics hits for one editor action: Hits("EDITOR_TOOL") matches
        /// hits that start with "Event Editor/EDITOR_TOOL/".
        /// </summary>
        static IEnumerable<string> Hits(string action) => GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>().Hits.Where(h => h.StartsWith("Event Editor/" + action + "/"));
        static GameObject Part(string path) => GameObject.Find("CharacterEditor").transform.Find(path).gameObject;
        /// <summary>
        /// Strokes, tiles and photos are added under this transform, so its child count and child
        /// order follow what was placed.
        /// </summary>
        static Transform Canvas => Part("Canvas").transform;
        static string Gallery => Path.Combine(Application.persistentDataPath, "Gallery");

        /// <summary>The editor scene switched to, then the character chosen (as the state machine does).</summary>
        static void Open(string character = "CHA_Bear")
        {
            // The scene builder is registered before the switch; the test then waits until loading
            // ends and runs one frame before the character is set, and one more frame so the
            // choice takes effect. With null no character is chosen, as the carousel test needs.
            EngineHost.RegisterScene(EditorScene.Name, EditorScene.Build);
            Resolve<SceneNavigationHelper>().SwitchScene(EditorScene.Name);
            Frames.Until(() => !Resolve<SceneController>()._levelLoading);
            EngineHost.RunFrame();
            if (character != null)
                GameObject.Find("CharacterEditor").GetComponent<EditorMain>().CharName = character;
            EngineHost.RunFrame();
        }

        static void Fingers(TouchPhase phase, params Vector2[] points)
        {
            // Each point becomes one finger whose fingerId is its index, and all fingers share the
            // given phase; point (-10, 0) reaches the screen at (630, 360).
            EngineHost.SetTouches(points.Select((p, i) => new UnityEngine.Touch { fingerId = i, position = p + new Vector2(640, 360), phase = phase }).ToArray());
            EngineHost.RunFrame();
        }

        static void Release()
        {
            // With no touches at all, every finger counts as lifted in the frame that follows.
            EngineHost.SetTouches();
            EngineHost.RunFrame();
        }

        static void Stroke(float x0, float x1, float y = 0)
        {
            Fingers(TouchPhase.Began, new Vector2(x0, y));
            Fingers(TouchPhase.Moved, new Vector2(x1, y));
            Release();
        }

        /// <summary>The colour of the character's texture at a point of the area.</summary>
        static Color At(float x, float y) => ((Texture2D)Part("Character").GetComponent<UITexture>().mainTexture).GetPixel((int)(x + 128) / 4, (int)(y + 128) / 4);

        /// <summary>
        /// The two vectors must lie less than 0.5 units apart; the failure message shows both.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.5f, expected + " != " + actual);

        [Fact]
        public void CarouselOpensOwnedCharactersLocksOthersUntilBoughtAndScrolls()
        {
            Open(null);
            new GameObject("WorldMap", typeof(WorldMapPopup));
            var grid = GameObject.Find("CharSelector/Panel/ScrollView/Grid");
            var center = grid.GetComponent<UICenterOnChild>();
            GameObject Entry(string name) => grid.transform.Find(name).gameObject;
            bool Opened(string name) => Entry(name).transform.Find("Opened").gameObject.activeSelf;
            var names = Resolve<ObjectIndexer>().CharsInfo.Select(c => c.Name).ToList();
            // The grid's children follow the order of ObjectIndexer.CharsInfo, entry by entry.
            Assert.Equal(names, grid.GetComponent<UIGrid>().GetChildList().Select(t => t.name));
            Assert.True(Opened("CHA_Bear"));
            Assert.False(Opened("CHA_Pack1"));
            Assert.True(Entry("CHA_Pack1").transform.Find("Locked").gameObject.activeSelf);
            // Clicking a locked entry sends OnCharPurchased with its name, while an owned one
            // sends OnCharSelected.
            NGUIHost.Click(Entry("CHA_Pack1"));
            Assert.Equal(("OnCharPurchased", (object)"CHA_Pack1"), Fsm.Last());
            NGUIHost.Click(Entry("CHA_Bear"));
            Assert.Equal(("OnCharSelected", (object)"CHA_Bear"), Fsm.Last());

            // The arrows step through the boot scene's list in its order, not the scene's.
            foreach (var name in names)
            {
                Assert.Equal(name, center.centeredObject.name);
                NGUIHost.Click(GameObject.Find("CharSelector/Panel/RightButton"));
            }
            NGUIHost.Click(GameObject.Find("CharSelector/Panel/LeftButton"));
            Assert.Equal("CHA_Pack1", center.centeredObject.name);
            // The carousel is centred back on CHA_Bear, so only the purchase below can move the
            // centre to CHA_Pack1.
            center.CenterOn(Entry("CHA_Bear").transform);

            // Bought from the carousel: the effect plays, then the character opens and is centred.
            var iap = Resolve<InAppPurchaseManager>();
            Frames.Until(() => iap.Inited);
            // The character is bought through the host store: the product is found by its purchase
            // name, the transaction is continued, and Buy is clicked.
            iap.Purchase(iap.GetProductByPurchaseName("CHA_Pack1"));
            iap.ContinueTransaction();
            EngineHost.ClickGuiButton("Buy");
            Frames.Until(() => GameObject.Find("UnlockCharFX(Clone)") != null);
            // While the unlock effect plays, the entry still looks locked; one frame after it
            // opens, the effect is gone.
            Assert.False(Opened("CHA_Pack1"));
            Frames.Until(() => Opened("CHA_Pack1"));
            EngineHost.RunFrame();
            Assert.Null(GameObject.Find("UnlockCharFX(Clone)"));
            Assert.Equal("CHA_Pack1", center.centeredObject.name);
            // Only the character that was bought opens; CHA_Pack2 stays locked.
            Assert.False(Opened("CHA_Pack2"));
            NGUIHost.Click(Entry("CHA_Pack1"));
            Assert.Equal(("OnCharSelected", (object)"CHA_Pack1"), Fsm.Last());

            // A promo code entered from Settings opens the other one, with the effect too.
            var ui = Resolve<UIController>();
            ui.ShowPopup(UiScene.Prefab("SettingsPanelPopup"));
            NGUIHost.Click(ui.CurrentPopup.transform.Find("ButtonPromocodes").gameObject);
            // The host types the code into the text field the promo button opened.
            UnityBridgeClass.HostEnterText("CHR789");
            Frames.Until(() => GameObject.Find("UnlockCharFX(Clone)") != null, 20);
            Frames.Until(() => Opened("CHA_Pack2"));
        }

        [Fact]
        public void PenStrokesPaintTheTextureInTheCurrentColourAndTheEraserWipesThem()
        {
            Open();
            // Before any stroke the centre is white and the corner pixel (0, 0) is black.
            Assert.Equal(Color.white, At(0, 0));
            Assert.Equal(Color.black, At(-128, -128));
            Stroke(-60, 60);
            // A single stroke adds two children to the canvas, both tinted in red, the starting
            // colour.
            Assert.Equal(2, Canvas.childCount);
            Assert.All(Canvas.GetComponentsInChildren<UISprite>(), s => Assert.Equal(Color.red, s.color));
            Assert.Equal(Color.red, At(0, 0));
            Assert.Equal(Color.red, At(-60, 0));
            // The stroke is thin and ends at x = 60: 20 units above its line (pixel row 37) and x
            // = 80 (pixel column 52) both stay white.
            Assert.Equal(Color.white, At(0, 20));
            Assert.Equal(Color.white, At(80, 0));
            Assert.Equal(Color.black, At(-128, -128));

            NGUIHost.Click(Part("Eraser"));
            // The eraser wipes only the middle it crossed: the centre turns white again, while x =
            // -50, outside the eraser stroke, keeps its red.
            Stroke(-20, 20);
            Assert.Equal(Color.white, At(0, 0));
            Assert.Equal(Color.red, At(-50, 0));
            // One EDITOR_CHARACTER hit, naming the bear, for everything done in the test.
            Assert.Single(Hits("EDITOR_CHARACTER"), h => h.Contains("character=CHA_Bear"));
        }

        [Fact]
        public void SwatchesChooseTheColourBathsMixDroppedColoursAndClearEmptiesThem()
        {
            Open();
            // Palette finds a path under the palette and Bath reads a sprite's tint; both are
            // local helpers.
            GameObject Palette(string path) => Part("Palette/" + path);
            Color Bath(string path) => Palette(path).GetComponent<UISprite>().color;
            NGUIHost.Click(Palette("Yellow"));
            Assert.True(Palette("Yellow/Active").activeSelf);
            Assert.False(Palette("Red/Active").activeSelf);
            Stroke(-20, 20);
            Assert.Equal(new Color(1, 1, 0), At(0, 0));

            // A drop is a press, a drag start on the swatch and a drag end over the bath, then one
            // frame so the bath is updated.
            void Drop(string color, string bath)
            {
                NGUIHost.Press(Palette(color), true);
                NGUIHost.DragStart(Palette(color));
                NGUIHost.DragEnd(Palette(color), Palette(bath));
                EngineHost.RunFrame();
            }
            Drop("Blue", "BathL");
            Assert.Equal(Color.blue, Bath("BathL/Mix1"));
            Assert.True(Palette("ClearButton").activeSelf);
            EngineHost.PlayedClips.Clear();
            // Yellow dropped into the blue bath mixes into green and plays the mixing sound; the
            // clip list was emptied just before, so this drop is what played it.
            Drop("Yellow", "BathL");
            Assert.Equal(Color.green, Bath("BathL/Mix1"));
            Assert.Contains("PaintMix", EngineHost.PlayedClips);
            // A stroke 40 units higher (pixel row 42) shows that the mixed green has become the
            // current colour.
            Stroke(-20, 20, 40);
            Assert.Equal(Color.green, At(0, 40));

            // A chosen colour is poured into an empty bath by clicking it.
            NGUIHost.Click(Palette("Red"));
            NGUIHost.Click(Palette("BathR"));
            Assert.Equal(Color.red, Bath("BathR/Mix2"));
            Assert.True(Palette("BathR/Mix2/Active").activeSelf);

            NGUIHost.Click(Palette("Blue"));
            // Blue is chosen right before Clear, yet after the clear the red swatch is the active
            // one again.
            NGUIHost.Click(Palette("ClearButton"));
            Assert.False(Palette("BathL/Mix1").activeSelf);
            Assert.False(Palette("BathR/Mix2").activeSelf);
            // Clearing hides both mixes, sets the left bath's colour back to white and hides the
            // clear button.
            Assert.Equal(Color.white, Bath("BathL/Mix1"));
            Assert.False(Palette("ClearButton").activeSelf);
            Assert.True(Palette("Red/Active").activeSelf);
            Assert.Contains("EditorDrop", EngineHost.PlayedClips);
        }

        [Fact]
        public void ChoosingAToolSlidesItOutTintsItPlaysItsSoundAndIsCounted()
        {
            Open();
            var panel = GameObject.Find("CharacterEditor").GetComponent<PanelTools>();
            // The component is switched off and on again before the clicks, which runs Unity's
            // disable and enable handling for it.
            panel.enabled = false;
            panel.enabled = true;
            var pen = Part("Pen").GetComponent<PanelToolContainer>();
            var eraser = Part("Eraser").GetComponent<PanelToolContainer>();
            Color Marker(PanelToolContainer tool) => tool.transform.Find("Active").GetComponent<UISprite>().color;
            // The clip list is emptied first, so the assertion below sees only the sound of the
            // eraser's click.
            EngineHost.PlayedClips.Clear();
            Assert.True(NGUIHost.Click(eraser.gameObject));
            EngineHost.RunFrames(10);
            // After 10 frames the chosen eraser has slid out to x = -520, while the pen sits at
            // -560, 40 units further left.
            Assert.Equal(-520, eraser.transform.localPosition.x, 3);
            Assert.Equal(-560, pen.transform.localPosition.x, 3);
            Assert.Equal(1, eraser.transform.Find("Slider").GetComponent<UISlider>().value);
            Assert.Equal(0, pen.transform.Find("Slider").GetComponent<UISlider>().value);
            Assert.Equal(Color.red, Marker(eraser));
            Assert.Equal(Color.gray, pen.GetComponent<UISprite>().color);
            Assert.False(Part("Palette/Red/Active").activeSelf);
            Assert.Equal(new[] { "ButtonOrigPlay" }, EngineHost.PlayedClips);
            // Each hit's text between its first '=' and the next ',' or '=' is the tool's name.
            // The pen is counted before the eraser, although only the eraser was clicked.
            Assert.Equal(new[] { "Pen", "Eraser" }, Hits("EDITOR_TOOL").Select(h => h.Split('=', ',')[1]));

            // A colour change tints the active tool; pulling a tool's slider out chooses it too.
            NGUIHost.Click(Part("Palette/Blue"));
            EngineHost.RunFrames(10);
            Assert.Equal(Color.blue, Marker(eraser));
            // Setting the slider's value directly, with no click, also chooses the tile tool and
            // takes the choice away from the eraser.
            Part("Tiles/Slider").GetComponent<UISlider>().value = 0.8f;
            Assert.True(Part("Tiles").GetComponent<PanelToolContainer>().State);
            Assert.False(eraser.State);
            Assert.Contains(Hits("EDITOR_TOOL"), h => h.Contains("tool=Tiles"));
        }

        [Fact]
        public void ATileIsPulledOutMovedScaledAndTurnedAndAShortTapHandsBackToThePreviousOne()
        {
            Open();
            var panel = GameObject.Find("CharacterEditor").GetComponent<PanelTiles>();
            // The panel is switched off and on again, as the tool test does, before the tile is
            // pressed.
            panel.enabled = false;
            panel.enabled = true;
            EngineHost.PlayedClips.Clear();
            NGUIHost.Press(Part("Tile0"), true);
            // Pressing a tile plays only TextureApply and sends a single EDITOR_TEXTURE hit.
            Assert.Equal(new[] { "TextureApply" }, EngineHost.PlayedClips);
            Assert.Single(Hits("EDITOR_TEXTURE"));
            var tile = Canvas.GetChild(0);
            EngineHost.RunFrames(20);
            Vector2 start = tile.localPosition;
            // (-400, 150) lies about 427 units from the centre, so after 20 frames the tile sits
            // 367 to 397 units from the centre.
            Assert.InRange(new Vector2(-400, 150).magnitude - start.magnitude, 30, 60);

            // Two fingers spread, then turn by a quarter.
            Fingers(TouchPhase.Began, start - new Vector2(10, 0), start + new Vector2(10, 0));
            Fingers(TouchPhase.Moved, start - new Vector2(20, 0), start + new Vector2(20, 0));
            Fingers(TouchPhase.Moved, start - new Vector2(0, 20), start + new Vector2(0, 20));
            Release();
            Near(new Vector3(2, 2, 2), tile.localScale);
            Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 90), tile.localRotation) < 1);
            // One finger dragged from the tile's place to the centre moves the tile there.
            Fingers(TouchPhase.Began, start);
            Fingers(TouchPhase.Moved, Vector2.zero);
            Release();
            Near(Vector3.zero, (Vector2)tile.localPosition);
            Assert.Equal(10, tile.GetComponent<UITexture>().depth);
            Assert.Equal(Color.green, At(0, 0));
            Assert.Equal(Color.green, At(56, 56));
            // The tile covers (56, 56) but not (72, 0), which is pixel (50, 32).
            Assert.Equal(Color.white, At(72, 0));

            // A new tile left where it came out: a short tap hands back to the first, and the new one flies back.
            NGUIHost.Press(Part("Tile1"), true);
            var second = Canvas.GetChild(1);
            Fingers(TouchPhase.Began, new Vector2(200, 200));
            Release();
            EngineHost.RunFrames(25);
            // Here == null is Unity's equality check, which is true for an object that has been
            // destroyed; Assert.Null would still see the reference.
            Assert.True(second == null);
            Fingers(TouchPhase.Began, Vector2.zero);
            // The finger drag moves the first tile, so the tap handed the input back to it; at
            // (50, 0) it now covers x = 100.
            Fingers(TouchPhase.Moved, new Vector2(50, 0));
            Release();
            Near(new Vector2(50, 0), (Vector2)tile.localPosition);
            Assert.Equal(Color.green, At(100, 0));
        }

        [Fact]
        public void AShotOfTheCameraIsSavedToTheGalleryAndPlacedAsATileAndBackClosesTheCamera()
        {
            Open();
            // The host's camera gives a 2×2 all-blue frame, so every pixel the shot covers reads
            // blue.
            EngineHost.WebCamFrame = new Texture2D(2, 2);
            EngineHost.WebCamFrame.SetPixels(Enumerable.Repeat(Color.blue, 4).ToArray());
            NGUIHost.Click(Part("PhotoCamera"));
            EngineHost.RunFrame();
            var ui = GameObject.Find("UI Root/PhotoCameraUI(Clone)");
            Assert.True(NGUIHost.Click(ui.transform.Find("ShotButton").gameObject));
            EngineHost.RunFrame();
            // The shot closes the camera's UI within one frame.
            Assert.True(ui == null);
            var photo = Canvas.Find("Photo");
            Assert.Equal(256, photo.GetComponent<UITexture>().mainTexture.width);
            Assert.Equal(Color.blue, At(0, 0));
            Assert.Equal(Color.white, At(80, 0));
            // The shot is saved once to the gallery as texture_*.png and counted once.
            Assert.Single(Directory.GetFiles(Gallery, "texture_*.png"));
            Assert.Single(Hits("EDITOR_PHOTO"));
            Fingers(TouchPhase.Began, Vector2.zero);
            Fingers(TouchPhase.Moved, new Vector2(30, 0));
            Release();
            Near(new Vector2(30, 0), (Vector2)photo.localPosition);
            // After the photo moves 30 units right, it covers x = 80 as well.
            Assert.Equal(Color.blue, At(80, 0));

            NGUIHost.Click(Part("Pen"));
            NGUIHost.Click(Part("PhotoCamera"));
            EngineHost.RunFrame();
            ui = GameObject.Find("UI Root/PhotoCameraUI(Clone)");
            var preview = (WebCamTexture)ui.GetComponentInChildren<UITexture>().mainTexture;
            Assert.True(preview.isPlaying);
            Assert.True(NGUIHost.Click(ui.transform.Find("BackButton").gameObject));
            EngineHost.RunFrame();
            Assert.True(ui == null);
            // Back closes the UI and stops the preview; no second EDITOR_PHOTO hit is sent.
            Assert.False(preview.isPlaying);
            Assert.Single(Hits("EDITOR_PHOTO"));

            // With no camera the shot's tile has no image and draws nothing.
            EngineHost.WebCamDevices.Clear();
            NGUIHost.Click(Part("Pen"));
            NGUIHost.Click(Part("PhotoCamera"));
            EngineHost.RunFrame();
            NGUIHost.Click(GameObject.Find("UI Root/PhotoCameraUI(Clone)/ShotButton"));
            EngineHost.RunFrame();
            // A shot with no camera device adds nothing, so the centre keeps the first photo's
            // blue.
            Assert.Equal(Color.blue, At(0, 0));
        }

        [Fact]
        public void AnAlbumPictureBecomesATileWithItsAspectAndCancelAddsNothing()
        {
            Open();
            var picture = new Texture2D(40, 20);
            picture.SetPixels(Enumerable.Repeat(Color.red, 800).ToArray());
            // The file the album picker will return is written to the cache folder as a 40×20 red
            // PNG.
            EtceteraAndroid.HostPickedFile = Path.Combine(Application.temporaryCachePath, "album.png");
            File.WriteAllBytes(EtceteraAndroid.HostPickedFile, picture.EncodeToPNG());
            NGUIHost.Click(Part("PhotoAlbum"));
            EngineHost.RunFrames(2);
            var tile = Canvas.GetChild(0).GetComponent<UITexture>();
            // The tile is 200×100, keeping the picture's 2:1 aspect: (90, 40) lies inside its
            // half-extents of 100×50, and (0, 60) lies outside.
            Assert.Equal(200, tile.width);
            Assert.Equal(100, tile.height);
            Assert.Equal(Color.red, At(90, 40));
            Assert.Equal(Color.white, At(0, 60));
            Assert.Single(Hits("EDITOR_PHOTO_LIB"));
            // Turned a quarter by two fingers, it is drawn upright.
            Fingers(TouchPhase.Began, new Vector2(-10, 0), new Vector2(10, 0));
            // Both fingers stay 20 units apart and turn a quarter, so the extents swap without
            // scaling: (0, 60) is now covered and (90, 40) is not.
            Fingers(TouchPhase.Moved, new Vector2(0, -10), new Vector2(0, 10));
            Release();
            Assert.Equal(Color.red, At(0, 60));
            Assert.Equal(Color.white, At(90, 40));

            // With no picked file the album counts as cancelled: no tile is added and no hit is
            // sent.
            EtceteraAndroid.HostPickedFile = null;
            NGUIHost.Click(Part("Pen"));
            NGUIHost.Click(Part("PhotoAlbum"));
            EngineHost.RunFrames(2);
            Assert.Equal(1, Canvas.childCount);
            Assert.Single(Hits("EDITOR_PHOTO_LIB"));
        }

        [Fact]
        public void ThePictureIsPrintedOrSavedUnderTheBusyFaderAfterThePlateChoice()
        {
            Open();
            Stroke(-20, 20);
            var ui = Resolve<UIController>();
            // Show opens the print popup and then the panel for the given plate button.
            PrintPanelPopup Show(string plate)
            {
                ui.ShowPopup(EditorScene.Prefab("PrintPanelPopup"));
                var popup = (PrintPanelPopup)ui.CurrentPopup;
                popup.ShowPanel(plate);
                return popup;
            }
            var printing = Show("PrintColoredPlateButton");
            EngineHost.RunFrames(10);
            Assert.True(NGUIHost.Click(printing.transform.Find("ButtonsPopup/PrintButton").gameObject));
            EngineHost.RunFrame();
            var fader = GameObject.Find("UI Root/BusyFader(Clone)").GetComponent<Fader>();
            // The print has ended, yet the busy fader is still faded in.
            Frames.Until(() => Fsm.Any(e => e.Name == "OnPrintEnd"));
            Assert.Equal(Fader.FaderStates.FadedIn, fader.CurrentState);
            var job = PrintHelper.Jobs.Single();
            Assert.Equal("CHA_Bear", job.Name);
            // Pixel (32, 32), the centre of the 64-pixel texture, keeps the stroke's red; nothing
            // is written to the gallery.
            Assert.Equal(Color.red, job.Picture.GetPixel(32, 32));
            Assert.Empty(Directory.Exists(Gallery) ? Directory.GetFiles(Gallery) : new string[0]);
            ui.HideCurrentPopup();

            // Below API 19 the plate is saved at once: the outline plate, without colours.
            Environment.SetEnvironmentVariable("ANDROID_API_LEVEL", "18");
            // Below API 19 the plate is saved without the print button being clicked, and the save
            // sends a second OnPrintEnd.
            Show("PrintOutlinePlateButton");
            Frames.Until(() => Fsm.Count(e => e.Name == "OnPrintEnd") == 2);
            var saved = new Texture2D(1, 1);
            saved.LoadImage(File.ReadAllBytes(Directory.GetFiles(Gallery, "CHA_Bear_*.png").Single()));
            // The saved outline has white where the red stroke was and black at the corner, and no
            // new print job was queued.
            Assert.Equal(Color.white, saved.GetPixel(32, 32));
            Assert.Equal(Color.black, saved.GetPixel(0, 0));
            Assert.Single(PrintHelper.Jobs);
        }

        [Fact]
        public void PermissionChecksAndRequestsAnswerAllowedDeniedOrAlwaysDeniedWhichIsRemembered()
        {
            Open(null);
            var helper = GameObject.Find("CharacterEditor").GetComponent<AndroidPermissionHelper>();
            var ui = Resolve<UIController>();
            string Answer(Action ask)
            {
                // Answer saves the event count, asks, runs 4 frames for the reply, then joins the
                // names of the events sent since, for example "Denied".
                var sent = Fsm.Count;
                ask();
                EngineHost.RunFrames(4);
                return string.Join(",", Fsm.Skip(sent).Select(e => e.Name));
            }
            UniAndroidPermission.HostSetPermitted(AndroidPermission.CAMERA, false);
            Assert.Equal("Denied", Answer(helper.CheckCameraPermission));
            ui.ShowCameraExplanation();
            // The explanation popup shows the key CAMERA_REQUEST1 as its message text.
            Assert.Equal("CAMERA_REQUEST1", ui.CurrentPopup.transform.Find("Message").GetComponent<UILabel>().text);
            Assert.Equal("Denied", Answer(helper.RequestCameraPermission));
            // Once the host answers "never ask again", the request becomes AlwaysDenied and a
            // NeverAskForCAMERA key is stored in PlayerPrefs.
            UniAndroidPermission.HostNeverAskAgain = true;
            Assert.Equal("AlwaysDenied", Answer(helper.RequestCameraPermission));
            Assert.True(PlayerPrefs.HasKey("NeverAskForCAMERA"));
            // Afterwards a plain check also answers AlwaysDenied.
            Assert.Equal("AlwaysDenied", Answer(helper.CheckCameraPermission));
            // The test never sets storage permission, and both the check and the request answer
            // Allowed.
            Assert.Equal("Allowed", Answer(helper.CheckExternalStoragePermission));
            Assert.Equal("Allowed", Answer(helper.RequestExternalStoragePermission));
        }
    }
}
