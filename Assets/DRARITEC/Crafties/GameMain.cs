/*
 * Bootstraps the game from a MonoBehaviour that persists across scenes. Awake records in
 * PlayerPrefs whether this is the first launch, then builds a dependency container of singletons,
 * types and components taken from named scene objects. Start resolves and initialises services
 * such as in-app purchases, cloud save and stats. Because _inputController is only assigned in
 * Start, Update relies on Unity calling Start first. A scene load clears SceneDependentCache, and
 * quitting disposes the stats collector.
 */
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Banner;
using DRARITEC.Crafties.CameraControllers;
using DRARITEC.Crafties.CharEditor;
using DRARITEC.Crafties.CloudSave;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.InApp;
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Surface;
using DRARITEC.Crafties.NodeCanvasHelper;
using DRARITEC.Crafties.Notifications;
using DRARITEC.Crafties.Spawn;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.Statistics;
using DRARITEC.Crafties.UI;
using DRARITEC.Crafties.UserInput;
using DRARITEC.Market;
using DRARITEC.Unity.DebugUtils;

using NodeCanvas.StateMachines;

using UnityDI;
using UnityDI.SceneObjectBinding;

using UnityEngine;

namespace DRARITEC.Crafties
{
	public class GameMain : MonoBehaviour
	{
		/// <summary>
		/// Only the key's presence matters; its stored value is never read.
		/// </summary>
		private const string FirstRunKey = "first_run";
		/// <summary>
		/// True only during the launch on which the key was still absent.
		/// </summary>
		public static bool FirstRun { get; private set; }

		private SceneObjectBuilder _container;
		private IInputController _inputController;

		public void Awake ()
		{
			// This must be read before SetInt writes the key, otherwise it would always be false.
			// Save then flushes the key so the next launch sees it.
			FirstRun = !PlayerPrefs.HasKey(FirstRunKey);
			PlayerPrefs.SetInt(FirstRunKey, 1);
			PlayerPrefs.Save();

			SetupContainer();
		}

		public void Start ()
		{
			_container.Resolve<InAppPurchaseManager>().Init();

			DebugDraw.Instance.SetRendererType(DebugDraw.RendererType.DEBUG);
			DebugDraw.Instance.DepthTest = true;
			DebugDraw.Instance.Duration = 3;

			// Keeps this object, and with it the container and the input controller, alive across
			// scene loads.
			DontDestroyOnLoad(gameObject);

			_inputController = _container.Resolve<IInputController>();

			_container.Resolve<ICloudSaveController>().Init();
			_container.Resolve<StatsCollector>().Init();
		}

		public void Update ()
		{
			_inputController.Update();
		}

		private void SetupContainer ()
		{
			_container = new SceneObjectBuilder();
			// Registers the builder itself as Container, so anything that depends on Container
			// receives this same instance.
			_container.RegisterInstance<Container>(_container);

			_container.RegisterSingleton<IInputController, InputController>();
			_container.RegisterSingleton<Audio.AudioSettings>();
			_container.RegisterType<ObjectManipulator>();
			_container.RegisterType<ISurfaceFinder, SurfaceFinder>();
			// RegisterSceneObject binds a component taken from the scene object with the given
			// name.
			_container.RegisterSceneObject<CraftiesConfig>("GameMain");
			_container.RegisterSceneObject<Camera>("Main Camera");
			_container.RegisterSceneObject<GestureController>("Main Camera");
			_container.RegisterSceneObject<AnimatedZoomHelper>("Main Camera");
			_container.RegisterSceneObject<MusicController>("GameMain");
			_container.RegisterSceneObject<ScrollController>("Scroll Controller");
			_container.RegisterSceneObject<MovableObjectSpawner>("MovableObjectSpawner");

			_container.RegisterSingleton<IItemsConfig, ItemsConfig>();

			_container.RegisterSceneObject<SceneController>("SceneController");

			_container.RegisterSceneObject<FSMOwner>("UIController", "UiFsm");
			_container.RegisterSceneObject<UIController>("UIController");
			_container.RegisterSceneObject<SceneConfig>("SCENE_SETTINGS");
			// This is the second Camera binding; the extra name "UICamera" keeps it apart from the
			// "Main Camera" one.
			_container.RegisterSceneObject<Camera>("UI Root/Camera", "UICamera");

			_container.RegisterSceneObject<TextureEditor>("CharacterEditor");
			_container.RegisterSceneObject<PanelTiles>("CharacterEditor");
			_container.RegisterSceneObject<PanelTools>("CharacterEditor");
			_container.RegisterSceneObject<PanelPalette>("CharacterEditor");
			// The factory holds the container so it can build manipulators later.
			_container.RegisterInstance(new ObjectManipulatorFactory(_container));

			_container.RegisterType<EditorConfig>();

			_container.RegisterSceneObject<IStateSerializer>("SceneController");
			_container.RegisterSceneObject<ObjectIndexer>("SceneController");
			_container.RegisterSingleton<StatsCollector>();
			// This is a named registration of the stat sender.
			_container.RegisterType<IStatSender, GaStatSender>("GoogleAnalytics");
			_container.RegisterSceneObject<GoogleAnalyticsV3>("GAv3");
			_container.RegisterSceneObject<InAppPurchaseManager>("InAppPurchase");
			_container.RegisterSceneObject<PromoContentProvider>("GameMain");
			_container.RegisterSceneObject<CloudSaveManager>("CloudSaveManager");
			_container.RegisterSceneObject<NotificationManager>("NotificationManager");
			_container.RegisterSingleton<UiCreditsBuilder>();
			_container.RegisterSceneObject<SceneNavigationHelper>("UIController");
			_container.RegisterSceneObject<MarketController>("MarketController");
			_container.RegisterType<IBannerSystem, QuaroLorSystem>();
			// The log only reports the touch provider that is chosen on the next line.
			Debug.Log("Using native touches");
			_container.RegisterSingleton<ITouchProvider, UnityTouchProvider>();
			// ICloudSaveController resolves to CloudSaveControllerDisabled, and Start calls Init
			// on that instance.
			_container.RegisterSingleton<ICloudSaveController, CloudSaveControllerDisabled>();
		}

		/// <summary>
		/// Unity calls this after each level load; the level index is ignored.
		/// </summary>
		public void OnLevelWasLoaded (int unused)
		{
			SceneDependentCache.Clear();
		}

		public void OnApplicationQuit ()
		{
			// Disposes the same singleton that Start initialised.
			_container.Resolve<StatsCollector>().Dispose();
		}
	}
}
