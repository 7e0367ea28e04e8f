/*
 * Plays a kitchen location as a player would, feeding touches through EngineHost.SetTouches and
 * running one frame per step. It covers dragging and tapping, slot acceptance, saved state across
 * scene switches and a restart, spawn and despawn animations, camera scrolling, knife crafting,
 * the character panel, and the item config. Open starts the game, clears saved scenes, registers
 * the build callback as LOC_Kitchen and switches to it. InteractiveObjectTests reuses Open and
 * SwitchTo. Finger, Release and Drag set the touch order: Began, then Moved, then no touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Manipulation.Controllers;
using DRARITEC.Crafties;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.StatesContainers;
using DRARITEC.Crafties.NodeCanvasHelper;
using DRARITEC.Crafties.Spawn;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.UI;
using Example;
using NodeCanvas.StateMachines;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Playing a location: the player's finger through the input pipeline, slots, saved state, spawning, camera, item rules.</summary>
    public class LocationTests
    {
        public LocationTests()
        {
            Boot.NewDevice();
        }

        /// <summary>
        /// The optional name selects a named binding, as used for the FSM owner named UiFsm.
        /// </summary>
        static T Resolve<T>(string name = null) => SceneObject.Builder.Resolve<T>(name);
        /// <summary>
        /// GameObject.Find returns null for a missing object, so a wrong name fails as a
        /// NullReferenceException.
        /// </summary>
        static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

        /// <summary>The game started with no saved locations; the kitchen built by the scene builder is loaded as the map's action loads it.</summary>
        internal static void Open(Action build)
        {
            // Game services must exist before SceneController is resolved. Clearing all scenes
            // means no saved location from an earlier run is restored.
            Boot.StartGame();
            Resolve<SceneController>().ResetAllScenes();
            // The build callback must be registered before the switch, since the switch loads the
            // scene by this name.
            EngineHost.RegisterScene("LOC_Kitchen", build);
            SwitchTo("LOC_Kitchen");
        }

        internal static void SwitchTo(string scene)
        {
            Resolve<SceneNavigationHelper>().SwitchScene(scene);
            // Returns only when the controller's loading flag is cleared, so callers can use the
            // new scene's objects at once.
            Frames.Until(() => !Resolve<SceneController>()._levelLoading);
        }

        /// <summary>One frame with the finger at the screen point of a place in the scene (or at a screen point).</summary>
        static void Finger(Vector3 world, TouchPhase phase = TouchPhase.Moved) => Finger(LocationScene.ScreenPoint(world), phase);
        static void Finger(Vector2 screen, TouchPhase phase)
        {
            // Only one finger, with id 0, is ever reported.
            EngineHost.SetTouches(new UnityEngine.Touch { fingerId = 0, position = screen, phase = phase });
            EngineHost.RunFrame();
        }

        static void Release()
        {
            // Calling with no touches reports the finger lifted for the next frame.
            EngineHost.SetTouches();
            EngineHost.RunFrame();
        }

        /// <summary>Takes the object standing at from (by its middle) and lets go at to.</summary>
        static void Drag(Vector3 from, Vector3 to)
        {
            // The touch begins 0.5 above the given base position, over the object's middle.
            Finger(from + new Vector3(0, 0.5f, 0), TouchPhase.Began);
            // A single Moved frame at the target with no offset, so the object is let go at
            // exactly to.
            Finger(to);
            Release();
        }

        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3, expected + " != " + actual);

        [Fact]
        public void DraggedObjectFollowsTheFingerAndIsPlacedATapIsCountedAndADoubleTapZooms()
        {
            Open(() => { LocationScene.Build(); LocationScene.Movable("Apple", Vector3.zero); });
            var apple = Find<MovableObject>("Apple");
            var calls = new List<string>();
            // The recorded callback names check both which callbacks fire and their order.
            apple.OnDragStartedCallback += mo => calls.Add("started");
            apple.OnDragFinishedCallback += (mo, drop) => calls.Add("finished " + drop.Type);
            apple.OnPlacedCallback += mo => calls.Add("placed");

            Finger(new Vector3(0, 0.5f, 0), TouchPhase.Began);
            Finger(new Vector3(2, 0.5f, 0));
            // While held, the apple is expected exactly at the finger's world point, (2, 0.5, 0),
            // and is the manipulator's selected object.
            Near(new Vector3(2, 0.5f, 0), apple.transform.position);
            Assert.Same(apple, Find<GestureController>("Main Camera").GetManipulator().MovableObjectSelected);
            Finger(new Vector3(3, 0, 0));
            Release();
            Near(new Vector3(3, 0, 0), apple.transform.position);
            // A drop on open ground reports the Scene drop type between started and placed.
            Assert.Equal(new[] { "started", "finished Scene", "placed" }, calls);

            MovableObject zoomedIn = null;
            Find<AnimatedZoomHelper>("Main Camera").ZoomInFinishedCallback += mo => zoomedIn = mo;
            for (var tap = 0; tap < 2; tap++)
            {
                // Two quick taps are each a Began frame followed by a release. They count as item
                // taps, add no drag callbacks (the count stays 3) and eventually zoom in on the
                // apple.
                Finger(new Vector3(3, 0.5f, 0), TouchPhase.Began);
                Release();
            }
            Assert.Contains(GoogleAnalyticsV3.getInstance().Hits, h => h.Contains("/ITEM_TAP/item=Apple"));
            Assert.Equal(3, calls.Count);
            Frames.Until(() => zoomedIn == apple);
        }

        [Fact]
        public void SlotOwnersAcceptRefuseOrOnlyTakeTheEffect()
        {
            Open(() =>
            {
                LocationScene.Build();
                LocationScene.States(LocationScene.Movable("Bread", Vector3.zero).gameObject, "Roasted", "Roasted", "Roasted");
                LocationScene.Movable("Apple", new Vector3(-3, 0, 0));
                LocationScene.Movable("Solvent", new Vector3(-6, 0, 0), typeof(SolventController));
                // The shelf takes only items with a Roasted state, and its slot one unit up is at
                // (3, 1, 0).
                var shelf = LocationScene.Static("Shelf", new Vector3(3, 0, 0), typeof(StateContainerSlotAcceptor));
                BootScene.Set(shelf.GetComponent<StateContainerSlotAcceptor>(), "StateNames", new[] { "Roasted" });
                LocationScene.Slot<SlotDropDetector>(shelf, "Slot", new Vector3(0, 1, 0));
                var wall = LocationScene.Static("Wall", new Vector3(6, 0, 0));
                LocationScene.States(wall, "Color", "WithColor", "WithColor");
                wall.AddComponent<ColorContainer>();
                // The wall starts with the WithColor state and is cleared by solvent.
                BootScene.Set(wall.AddComponent<StaticPaintedController>(), "_clearBySolvent", true);
                LocationScene.Slot<SlotDropDetector>(wall, "Slot", new Vector3(0, 1, 0));
            });
            var shelfSlot = Find<SlotDropDetector>("Shelf/Slot");
            var bread = Find<MovableObject>("Bread");

            // The apple has no Roasted state, so it is refused and returns to (-3, 0, 0) with the
            // slot still empty.
            Drag(new Vector3(-3, 0, 0), new Vector3(3, 1, 0));
            Near(new Vector3(-3, 0, 0), Find<MovableObject>("Apple").transform.position);
            Assert.Null(shelfSlot.AttachedMovableObject);

            Drag(Vector3.zero, new Vector3(3, 1, 0));
            Assert.Same(bread, shelfSlot.AttachedMovableObject);
            // An accepted item is parented under the slot, placed at the slot's position, and
            // logged as an ITEM_SLOT hit.
            Assert.Same(shelfSlot.transform, bread.transform.parent);
            Near(new Vector3(3, 1, 0), bread.transform.position);
            Assert.Contains(GoogleAnalyticsV3.getInstance().Hits, h => h.Contains("/ITEM_SLOT/"));

            // Solvent only applies its effect: the wall's state is emptied, the solvent is not
            // attached, and it returns to its start.
            Drag(new Vector3(-6, 0, 0), new Vector3(6, 1, 0));
            Assert.True(Find<StatesContainer>("Wall").IsEmptyOrDefault);
            Assert.Null(Find<SlotDropDetector>("Wall/Slot").AttachedMovableObject);
            Near(new Vector3(-6, 0, 0), Find<MovableObject>("Solvent").transform.position);

            // Because Drag adds 0.5, the bread is grabbed at (3, 1.5, 0). Dropped on the ground,
            // it leaves the slot and loses its parent.
            Drag(new Vector3(3, 1, 0), new Vector3(0, 0, 0));
            Assert.Null(shelfSlot.AttachedMovableObject);
            Assert.Null(bread.transform.parent);
        }

        [Fact]
        public void LocationStateSurvivesLeavingItAndARestart()
        {
            // The build is kept in a variable so the same scene can be registered again after the
            // restart.
            Action build = () =>
            {
                LocationScene.Build("Bread");
                // The Roasted group goes on the Bread prefab, so the spawned bread carries it.
                LocationScene.States(LocationScene.Prefab("Bread"), "Roasted", "", "Roasted");
                LocationScene.Movable("Apple", Vector3.zero);
                LocationScene.Slot<SlotDropDetector>(LocationScene.Static("Shelf", new Vector3(3, 0, 0)), "Slot", new Vector3(0, 1, 0));
            };
            Open(build);
            var spawned = Find<MovableObjectSpawner>("MovableObjectSpawner").Spawn("Bread", new Vector3(-3, 0, 0));
            // The bread must be Alive before its state is changed and before it is dragged.
            Frames.Until(() => spawned.LifeCycle == LifeCycle.Alive);
            spawned.GetComponent<StatesContainer>().ChangeState("Roasted", true);
            Drag(new Vector3(-3, 0, 0), new Vector3(3, 1, 0));
            Drag(Vector3.zero, new Vector3(2, 0, 0));

            // Each check runs one frame first, then expects the apple at (2, 0, 0) and the same
            // bread, matched by Guid, still roasted on the shelf.
            Action check = () =>
            {
                EngineHost.RunFrame();
                Near(new Vector3(2, 0, 0), Find<MovableObject>("Apple").transform.position);
                var bread = Find<MovableObject>("Bread");
                Assert.Same(bread, Find<SlotDropDetector>("Shelf/Slot").AttachedMovableObject);
                Assert.Equal(spawned.UniqueId.Guid, bread.UniqueId.Guid);
                Assert.Equal("Roasted", bread.GetComponent<StatesContainer>().CurrentState);
            };
            SwitchTo("Map");
            SwitchTo("LOC_Kitchen");
            check();

            EngineHost.RunFrames(10);
            // After Quit the game is started and the scene registered again, but unlike Open there
            // is no ResetAllScenes, so the saved state is what gets restored.
            EngineHost.Quit();
            Boot.StartGame();
            EngineHost.RegisterScene("LOC_Kitchen", build);
            SwitchTo("LOC_Kitchen");
            check();
        }

        [Fact]
        public void SpawnedObjectsGrowInAndDespawnedOnesShrinkOut()
        {
            Open(() => LocationScene.Build("Bread", "Apple"));
            var spawner = Find<MovableObjectSpawner>("MovableObjectSpawner");
            var indexer = Resolve<ObjectIndexer>();
            var bread = spawner.Spawn("Bread", new Vector3(1, 0, 0));
            // A fresh spawn is Spawning with zero scale on its graphics, and it is already listed
            // in the indexer.
            Assert.Equal(LifeCycle.Spawning, bread.LifeCycle);
            Assert.Equal(Vector3.zero, bread.Graphics.Transform.localScale);
            Assert.Contains(bread, indexer.Objects);
            Frames.Until(() => bread.LifeCycle == LifeCycle.Alive);
            // Once Alive, it has full scale and physics enabled.
            Assert.Equal(Vector3.one, bread.Graphics.Transform.localScale);
            Assert.True(bread.PhysicsEnabled);
            Assert.Contains(spawner.SpawnRandom(new[] { "Bread", "Apple" }, Vector3.zero).name, new[] { "Bread", "Apple" });

            spawner.Despawn(bread);
            // Despawning drops the object from the indexer at once, while its shrinking and
            // destruction take further frames.
            Assert.Equal(LifeCycle.Destroying, bread.LifeCycle);
            Assert.DoesNotContain(bread, indexer.Objects);
            EngineHost.RunFrames(10);
            Assert.True(bread.Graphics.Transform.localScale.x < 1);
            Frames.Until(() => bread == null);

            // StaticObjectSpawner works on a plain GameObject with a SceneObject. The object is
            // placed at once, then grows from zero scale to one.
            var crumbs = StaticObjectSpawner.Spawn(new GameObject("Crumbs", typeof(SceneObject)), new Vector3(0, 2, 0));
            Assert.Equal(new Vector3(0, 2, 0), crumbs.transform.position);
            Assert.Equal(Vector3.zero, crumbs.transform.localScale);
            Frames.Until(() => crumbs.transform.localScale == Vector3.one);
            StaticObjectSpawner.Despawn(crumbs);
            Assert.Equal(LifeCycle.Destroying, crumbs.GetComponent<SceneObject>().LifeCycle);
            Frames.Until(() => crumbs == null);

            var errors = new List<string>();
            // Log messages are captured only for the Cake attempts, and the handler is removed in
            // finally even if an assertion throws.
            Application.LogCallback record = (text, trace, type) => errors.Add(text);
            Application.logMessageReceived += record;
            var cake = new GroupState();
            // Cake was not passed to Build, so spawning it by name and restoring it from state
            // both return null. Each attempt logs the not-found message once, two in all.
            cake.Items[0] = new ComponentState { UniqueId = new UniqueId { Name = "Cake" } };
            try { Assert.Null(spawner.Spawn("Cake", Vector3.zero)); Assert.Null(spawner.InitializeFromState(cake, SpawnReason.Restore)); }
            finally { Application.logMessageReceived -= record; }
            Assert.Equal(2, errors.Count(e => e == "Not found gameObject: Cake"));
        }

        [Fact]
        public void DraggingTheBackgroundScrollsWithInertiaWithinTheBoundsAndDraggingToTheBorderScrolls()
        {
            Open(() => { LocationScene.Build(); LocationScene.Movable("Apple", Vector3.zero); });
            var rig = GameObject.Find("Scroll Controller").transform;

            // The finger grabs the apple and holds it at screen x 5. Dragging to that border
            // scrolls the rig left, past -0.5.
            Finger(new Vector3(0, 0.5f, 0), TouchPhase.Began);
            for (var i = 0; i < 10; i++)
                Finger(new Vector2(5, 360), TouchPhase.Moved);
            Assert.True(rig.position.x < -0.5f);
            Release();

            // A background drag of 40 pixels to the left, then release. The rig keeps moving
            // toward larger x for five more frames, which is the inertia.
            Finger(new Vector2(640, 100), TouchPhase.Began);
            Finger(new Vector2(600, 100), TouchPhase.Moved);
            Release();
            var x = rig.position.x;
            EngineHost.RunFrames(5);
            Assert.True(rig.position.x > x);

            Finger(new Vector2(1200, 100), TouchPhase.Began);
            // Ten moves from 1100 down to 200 fling the view far to the right. Sixty frames later
            // the rig must rest at the right bound.
            for (var i = 0; i < 10; i++)
                Finger(new Vector2(1100 - 100 * i, 100), TouchPhase.Moved);
            Release();
            EngineHost.RunFrames(60);
            // Worked value: 10 · tan 30° · 1280 / 720 ≈ 5.774 · 1.778 ≈ 10.264. The rig is
            // expected to stop at Bounds.xMax minus this, within 3 decimals.
            var halfWidth = 10 * Mathf.Tan(30 * Mathf.Deg2Rad) * 1280 / 720;
            Assert.Equal(LocationScene.Bounds.xMax - halfWidth, rig.position.x, 3);
        }

        [Fact]
        public void AKnifeDroppedOnBreadCutsTwoSlicesAndIsKeptOnAnItemWithoutInteractionItIsOnlyPut()
        {
            Open(() =>
            {
                // The build is passed BreadSlice, so cutting the bread can create slices.
                LocationScene.Build("BreadSlice");
                LocationScene.Movable("Bread", Vector3.zero);
                LocationScene.Movable("Knife", new Vector3(-3, 0, 0));
                LocationScene.Movable("Apple", new Vector3(3, 0, 0));
            });
            var bread = Find<MovableObject>("Bread");
            var knife = Find<MovableObject>("Knife");
            InteractiveObject other = null;
            knife.InteractionComplete += o => other = o;
            // Counts slices by name among all MovableObjects in the scene.
            Func<int> slices = () => UnityEngine.Object.FindObjectsOfType<MovableObject>().Count(m => m.name == "BreadSlice");
            NGUIHost.Click(GameObject.Find("UIController/UI Root/HomeSprite"));

            // The apple has no knife interaction, so the knife is only put there. It stays over
            // the apple (x above 2) and no slices appear.
            Drag(new Vector3(-3, 0, 0), new Vector3(3, 0.5f, 0));
            Assert.Equal(0, slices());
            Assert.True(knife.transform.position.x > 2);

            // Dragging from the knife's current position onto the bread creates two slices and
            // reports the bread as the other object. The bread is destroyed, the knife stays
            // alive, and two CRAFT_ITEM hits are logged.
            Drag(knife.transform.position, new Vector3(0, 0.5f, 0));
            Assert.Equal(2, slices());
            Assert.Same(bread, other);
            Assert.Equal(LifeCycle.Destroying, bread.LifeCycle);
            Assert.Equal(LifeCycle.Alive, knife.LifeCycle);
            Assert.Equal(2, GoogleAnalyticsV3.getInstance().Hits.Count(h => h.Contains("/CRAFT_ITEM/item=BreadSlice")));
        }

        [Fact]
        public void ACharacterOfTheSceneDroppedOnTheOpenPanelGoesToThePanel()
        {
            // The boot scene's characters; the kitchen's own (Bear) stands in it, the others wait off screen.
            Open(() =>
            {
                LocationScene.Build();
                foreach (var info in Resolve<ObjectIndexer>().CharsInfo)
                    LocationScene.Movable(info.Name, new Vector3(info.OriginalScene == "LOC_Kitchen" ? 0 : -1000, 0, 0), typeof(CharacterMovableObject));
            });
            var ui = Resolve<UIController>();
            // The panel popup is shown and toggled open, then given 20 frames before the drag.
            ui.ShowPopup(UiScene.Prefab("CharacterPanelPopup"));
            ui.CurrentPopup.GetComponent<CharacterPanelTweener>().ToggleState();
            EngineHost.RunFrames(20);

            Finger(new Vector3(0, 0.5f, 0), TouchPhase.Began);
            // Dropping the bear at screen point (640, 100) puts it in the panel: one icon, and the
            // panel state records LOC_Panel.
            Finger(new Vector2(640, 100), TouchPhase.Moved);
            Release();
            var bear = Find<MovableObject>("CHA_Bear");
            CharacterPanelIcon[] icons() => ui.CurrentPopup.GetComponentsInChildren<CharacterPanelIcon>().Where(i => i.MovableObject == bear).ToArray();
            Assert.Single(icons());
            Assert.Equal("LOC_Panel", Resolve<ObjectIndexer>().PanelState.Characters["CHA_Bear"]);

            // Out of the panel onto the ground, later dragged back onto the panel: it goes back, parked off screen.
            Resolve<FSMOwner>("UiFsm").currentStateName = "Playing";
            // The icon is dragged out through the UI drag calls, and the finger then continues in
            // the world and releases at (2, 0, 0). The bear is back in the kitchen and its icon is
            // gone.
            NGUIHost.DragStart(icons()[0].gameObject);
            NGUIHost.Drag(icons()[0].gameObject, new Vector2(0, 300), GameObject.Find("Main Camera"));
            Finger(new Vector3(2, 0, 0), TouchPhase.Began);
            Finger(new Vector3(2, 0, 0));
            Release();
            Assert.Equal("LOC_Kitchen", Resolve<ObjectIndexer>().PanelState.Characters["CHA_Bear"]);
            Assert.Empty(icons());
            // Dragged from the ground back onto the panel, the bear gets one icon again and is
            // parked at x -6000 or less.
            Finger(bear.transform.position + new Vector3(0, 0.5f, 0), TouchPhase.Began);
            Finger(new Vector2(640, 100), TouchPhase.Moved);
            Release();
            Assert.Single(icons());
            Assert.Equal("LOC_Panel", Resolve<ObjectIndexer>().PanelState.Characters["CHA_Bear"]);
            Assert.True(bear.transform.position.x <= -6000, bear.transform.position.ToString());

            // Out and back in the same drag, the icon's own handler takes it back: one icon.
            NGUIHost.DragStart(icons()[0].gameObject);
            NGUIHost.Drag(icons()[0].gameObject, new Vector2(0, 300), GameObject.Find("Main Camera"));
            // The finger begins and ends on the panel at (640, 100). One icon after the release
            // shows the bear was not added a second time.
            Finger(new Vector2(640, 100), TouchPhase.Began);
            Finger(new Vector2(640, 100), TouchPhase.Moved);
            Release();
            Assert.Single(icons());
            Assert.Equal("LOC_Panel", Resolve<ObjectIndexer>().PanelState.Characters["CHA_Bear"]);
        }

        [Fact]
        public void ItemRulesComeFromTheMainConfig()
        {
            // Only the game is started, with no location loaded, since the config is resolved from
            // the game's services.
            Boot.StartGame();
            var config = Resolve<IItemsConfig>();
            var bread = config.GetItemInfo("Bread");
            Assert.Equal(ItemType.Food, bread.Type);
            // The Toaster state changes on bread must lead to Roasted and then Hold, in that
            // order.
            Assert.Equal(new[] { "Roasted", "Hold" }, bread.StateChanges["Toaster"].Select(sc => sc.To));
            Assert.Equal(InteractionType.Create, bread.Interactions["Knife"].Interaction);
            // Cake still returns item info, but with no state changes.
            Assert.Empty(config.GetItemInfo("Cake").StateChanges);
            // Knife acts as the subject of interactions; Bread does not.
            Assert.True(config.IsItemUsingAsSubject("Knife"));
            Assert.False(config.IsItemUsingAsSubject("Bread"));
        }
    }
}
