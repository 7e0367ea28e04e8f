/*
 * Boots the game through its boot scene on a fresh device for each test and checks start-up
 * behaviour: the first-run flag, per-scene saving and restoring, saving on pause and quit,
 * analytics hits, music and sound switches, and the cloud-save round trip. StartFresh wipes
 * PlayerPrefs before StartGame and registers a kitchen scene whose builder creates a camera and an
 * apple with a fixed unique id. Most checks then go through Resolve, which reads objects from
 * SceneObject.Builder. SwitchTo drives scene changes through the UI navigation helper and runs
 * frames until the UI state machine reports one more OnLevelWasLoaded event.
 */
using System.Linq;
using System.Runtime.Serialization;
using DRARITEC.Crafties;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.CharEditor;
using DRARITEC.Crafties.CloudSave;
using DRARITEC.Crafties.InApp;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.NodeCanvasHelper;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.Statistics;
using DRARITEC.Crafties.UserInput;
using DRARITEC.IAP;
using Example;
using NodeCanvas.StateMachines;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Xunit;
using AudioSettings = DRARITEC.Crafties.Audio.AudioSettings;

namespace Tests
{
    /// <summary>The game's start through the boot scene: scenes with saved state, autosave, statistics, sound, cloud save.</summary>
    public class GameStartTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so NewDevice runs before each one and no
        /// test sees another's device state.
        /// </summary>
        public GameStartTests()
        {
            Boot.NewDevice();
        }

        static readonly string KitchenKey = PlayerPrefsStateSerializerHelper.SceneKey("LOC_Kitchen");

        static T Resolve<T>(string name = null) => SceneObject.Builder.Resolve<T>(name);
        static GoogleAnalyticsV3 Ga => GameObject.Find("GAv3").GetComponent<GoogleAnalyticsV3>();
        /// <summary>
        /// Counts every OnLevelWasLoaded event the UI state machine has sent so far; SwitchTo and
        /// the pause test compare against this running total.
        /// </summary>
        static int LevelEvents => Resolve<FSMOwner>("UiFsm").SentEvents.Count(e => e.Name == "OnLevelWasLoaded");

        /// <summary>The game on a device where it never ran, with a kitchen that holds one apple.</summary>
        static void StartFresh()
        {
            // PlayerPrefs is wiped between Boot.Start and Boot.StartGame, so StartGame sees no
            // saved keys; the first test relies on this for GameMain.FirstRun being true.
            Boot.Start();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            Boot.StartGame();
            // The builder creates a new camera and apple on each kitchen load, and the apple's
            // Guid "apple-1" is the text later found in the saved kitchen string.
            EngineHost.RegisterScene("LOC_Kitchen", () =>
            {
                new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
                var apple = new GameObject("Apple", typeof(MovableObject)).GetComponent<MovableObject>();
                BootScene.Set(apple, "_uniqueId", new UniqueId { Name = "Apple", Guid = "apple-1" });
            });
        }

        /// <summary>The UI state machine's action, then frames until the scene is loaded.</summary>
        static void SwitchTo(string scene)
        {
            // The wait ends only on exact equality with the count before the switch plus one, so a
            // switch that raises no event fails through the 60-second timeout in Frames.Until.
            var loaded = LevelEvents + 1;
            Resolve<SceneNavigationHelper>().SwitchScene(scene);
            Frames.Until(() => LevelEvents == loaded);
        }

        /// <summary>
        /// Looked up by name on every use, so after a reload it returns the apple the scene builder
        /// just created.
        /// </summary>
        static MovableObject Apple => GameObject.Find("Apple").GetComponent<MovableObject>();

        [Fact]
        public void FirstStartIsMarkedOnceAndInputIsPolledEachFrame()
        {
            StartFresh();
            Assert.True(GameMain.FirstRun);
            Assert.Equal(1, PlayerPrefs.GetInt("first_run"));

            // A second start on the same prefs finds the first_run key written by the first start,
            // so FirstRun turns false.
            Boot.StartGame();
            Assert.False(GameMain.FirstRun);
            // The touch reaches the input controller only after a frame runs, which shows input is
            // read in the frame loop.
            EngineHost.SetTouches(new UnityEngine.Touch { fingerId = 0, position = new Vector2(10, 20), phase = TouchPhase.Began });
            EngineHost.RunFrame();
            Assert.Equal(new Vector2(10, 20), Resolve<IInputController>().Touches.Single().Position);
        }

        [Fact]
        public void SwitchingScenesSavesAndRestoresTheLocation()
        {
            StartFresh();
            var bootCamera = Resolve<Camera>();
            var iap = Resolve<InAppPurchaseManager>();
            SwitchTo("LOC_Kitchen");
            Assert.NotSame(bootCamera, Resolve<Camera>());
            // Purchases stay blocked right after the load and still after 25 frames; the test then
            // waits with no frame limit, only the timeout.
            Assert.False(iap.CanStartPurchase);
            EngineHost.RunFrames(25);
            Assert.False(iap.CanStartPurchase);
            Frames.Until(() => iap.CanStartPurchase);

            Apple.transform.position = new Vector3(1, 2, 3);
            SwitchTo("Map");
            // Leaving the kitchen writes its state under KitchenKey, including the apple's Guid,
            // and coming back restores the moved position.
            Assert.Contains("apple-1", PlayerPrefs.GetString(KitchenKey));
            SwitchTo("LOC_Kitchen");
            Assert.Equal(new Vector3(1, 2, 3), Apple.transform.position);
            Assert.Contains("Screen LOC_Kitchen", Ga.Hits);
            Assert.Equal("LOC_Kitchen", Resolve<MusicController>().GetComponent<AudioSource>().clip.name);
            Assert.True(PlayerPrefs.HasKey("SceneEnterData"));
            Assert.True(PlayerPrefs.HasKey("SaveDate"));

            // ResetAllScenes removes the saved kitchen key.
            Resolve<SceneController>().ResetAllScenes();
            Assert.False(PlayerPrefs.HasKey(KitchenKey));

            // A character's scene assignment is changed and announced, then must survive a full
            // restart through StartGame.
            var panel = Resolve<ObjectIndexer>().PanelState;
            panel.Characters["CHA_Fox"] = "LOC_Kitchen";
            panel.OnCharacterSceneChanged("CHA_Fox");
            Boot.StartGame();
            Assert.Equal("LOC_Kitchen", Resolve<ObjectIndexer>().PanelState.Characters["CHA_Fox"]);
        }

        [Fact]
        public void PauseAndQuitSaveTheLocationOnlyWellAfterItsLoad()
        {
            StartFresh();
            // The pause and resume while the switch is still loading must not leave a kitchen save
            // behind.
            Resolve<SceneNavigationHelper>().SwitchScene("LOC_Kitchen");
            EngineHost.Pause();
            EngineHost.Resume();
            Frames.Until(() => LevelEvents == 1);
            // Even right after the first load event, a pause writes nothing; after ten more frames
            // the same pause does.
            EngineHost.Pause();
            Assert.False(PlayerPrefs.HasKey(KitchenKey));

            EngineHost.Resume();
            EngineHost.RunFrames(10);
            EngineHost.Pause();
            Assert.True(PlayerPrefs.HasKey(KitchenKey));
            // The key is deleted so the check after Quit proves that Quit wrote it again.
            PlayerPrefs.DeleteKey(KitchenKey);
            EngineHost.Quit();
            Assert.True(PlayerPrefs.HasKey(KitchenKey));
        }

        [Fact]
        public void StatisticsReachGoogleAnalytics()
        {
            StartFresh();
            // REGISTRATION is sent only on the first start; the restart sends LOGIN instead.
            Assert.Contains("Event Session/REGISTRATION//0", Ga.Hits);
            Boot.StartGame();
            // Ga is read again after the restart and kept in ga, so the checks that follow see
            // only the hits recorded by that object.
            var ga = Ga;
            Assert.DoesNotContain("Event Session/REGISTRATION//0", ga.Hits);
            Assert.Contains("Event Session/LOGIN//0", ga.Hits);

            var stats = Resolve<StatsCollector>();
            var product = IAPManager.Instance.GetProducts().First();
            stats.SceneStart("LOC_Forest");
            stats.ButtonPush("Play");
            stats.SendHintDesireSatisfactionEvent("Hungry");
            stats.ItemTap(new GameObject("Stone"));
            stats.BannerClicked("b1", 3);
            stats.EditorCharacterSelected("CHA_Fox");
            stats.EditorToolSelected(ToolType.Pen);
            stats.SpecialUsed("CHA_Fox", "PaperBoat");
            stats.StartPurchase(product);
            stats.SuccessPurchase(product);
            Assert.Contains("Screen LOC_Forest", ga.Hits);
            // SceneStart sets the scene that later appears in the button-push hit; each expected
            // string is only a prefix after "Event ", so any trailing part of a hit is not
            // compared.
            foreach (var hit in new[] { "UI/BUTTON_PUSH/button=Play, scene=LOC_Forest/", "Hints/HINT_DESIRE_SATISFACTION/hint=Hungry",
                         "Items/ITEM_TAP/item=Stone", "Banners/BANNER_CLICK/bannerId=b1, bannerShowtime=3/", "Editor/EDITOR_TOOL/tool=Pen, character=CHA_Fox/",
                         "Characters/CHARACTER_USE_SPECIAL/character=CHA_Fox, slot=PaperBoat", "InApp/START_PURCHASE/product=" + product.Id,
                         "InApp/SUCCESS_PURCHASE/product=" + product.Id })
                Assert.Contains(ga.Hits, h => h.StartsWith("Event " + hit));

            EngineHost.Quit();
            // Quit must leave StopSession as the very last hit.
            Assert.Equal("StopSession", ga.Hits.Last());
        }

        [Fact]
        public void SoundAndMusicFollowTheirSwitchesAndTheScene()
        {
            StartFresh();
            var music = Resolve<MusicController>();
            music.SwitchTo("LOC_Forest");
            EngineHost.RunFrame();
            var source = music.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            music.FadeOut();
            // 31 frames are enough for the fade to reach volume 0, and the same count brings it
            // back to 1.
            EngineHost.RunFrames(31);
            Assert.Equal(0f, source.volume);
            music.FadeIn();
            EngineHost.RunFrames(31);
            Assert.Equal(1f, source.volume);
            Sound.PaintMix.Play();
            Assert.Contains("PaintMix", EngineHost.PlayedClips);

            // With music off, the source stops after one frame, and the setting survives the
            // restart.
            Resolve<AudioSettings>().ChangeMusicSettings(false);
            Resolve<AudioSettings>().ChangeSoundSetting(false);
            EngineHost.RunFrame();
            Assert.False(source.isPlaying);
            Boot.StartGame();
            Assert.False(Resolve<AudioSettings>().IsMusicOn());
            Sound.FryUp.Play(Camera.main.transform);
            // The earlier PaintMix entry is gone after the restart, and with sound off FryUp adds
            // none.
            Assert.Empty(EngineHost.PlayedClips);
        }

        [Fact]
        public void CloudSavePathsRunThroughTheDisabledControllerAndTheSaveDataReadsBack()
        {
            StartFresh();
            var manager = Resolve<CloudSaveManager>();
            // With the cloud-save controller disabled, both load paths leave the popup hidden and
            // LoadedData null.
            manager.StartLoad();
            manager.SceneExitLoad();
            Assert.False(manager.ShowLoadPopup);
            Assert.Null(Resolve<ICloudSaveController>().LoadedData);

            PlayerPrefs.SetString(KitchenKey, "kitchen");
            PlayerPrefs.SetInt("SaveDate", 42);
            // Prefs are packed and unpacked again: the kitchen string comes back keyed by scene
            // name, Panel as an empty string, and SaveDate in the int dictionary.
            var data = CloudSaveHelper.PrepareDataToLoad(CloudSaveHelper.PrepareDataToSave());
            Assert.Equal("kitchen", data.StringDictionary["LOC_Kitchen"]);
            Assert.Equal("", data.StringDictionary["Panel"]);
            Assert.Equal(42, data.IntDictionary["SaveDate"]);
            PlayerPrefs.DeleteKey(KitchenKey);
            // OverrideSave writes the unpacked data back into PlayerPrefs, restoring the deleted
            // kitchen key.
            CloudSaveHelper.OverrideSave(data);
            Assert.Equal("kitchen", PlayerPrefs.GetString(KitchenKey));
            // Binary data of a different type, a UniqueId here, must not deserialize as
            // CloudSavePrefs but throw SerializationException.
            Assert.Throws<SerializationException>(() => CloudSaveHelper.BinaryDeserializeObject<CloudSavePrefs>(CloudSaveHelper.BinarySerializeObject(new UniqueId())));
        }
    }
}
