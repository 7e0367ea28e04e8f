/*
 * Tests how the location's interactive objects behave, each on a kitchen scene assembled in code.
 * The objects are a toaster, a grill with a burner, a spell tank, a railroad, painted surfaces, a
 * state-filtered table, a double bass and a fishing pier. Every test passes a build callback to
 * LocationTests.Open, which registers and loads the scene. It then wires the controllers' private
 * fields with Set. It drives the manipulator directly through Put (start drag, drag, drop at one
 * screen point, one frame) rather than through touches. The build callbacks assign the test's
 * locals, so those locals hold objects only after Open returns and are reassigned whenever the
 * scene is loaded again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Manipulation.Controllers;
using Assets.Scripts.Manipulation.Drop;
using DRARITEC.Crafties;
using DRARITEC.Crafties.Animation;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Controllers.PaintedObjects;
using DRARITEC.Crafties.Manipulation.Controllers.Special;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.Crafties.Manipulation.Generators;
using DRARITEC.Crafties.Manipulation.StatesContainers;
using DRARITEC.Crafties.Manipulation.Switch;
using DRARITEC.Crafties.NodeCanvasHelper;
using Example;
using UnityDI.SceneObjectBinding;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The interactive objects of a location, built as a scene holds them, with items dropped through the manipulator.</summary>
    public class InteractiveObjectTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test starts from a fresh device
        /// before anything is built.
        /// </summary>
        public InteractiveObjectTests() => Boot.NewDevice();

        /// <summary>
        /// Looks the type up in the scene-object builder container. It is used here for the
        /// MusicController, whose AudioSource the double bass test watches.
        /// </summary>
        static T Resolve<T>() => SceneObject.Builder.Resolve<T>();
        /// <summary>
        /// Writes a controller field named by a string, standing in for what a scene would set in
        /// the inspector. The names are not checked by the compiler, so they must match the
        /// controller's field names exactly.
        /// </summary>
        static void Set(object target, string field, object value) => BootScene.Set(target, field, value);
        /// <summary>
        /// Looks up the camera on every use rather than caching it, so after a scene switch Put
        /// drives the manipulator of the newly loaded camera.
        /// </summary>
        static ObjectManipulator Hand => GameObject.Find("Main Camera").GetComponent<GestureController>().GetManipulator();

        static void Open(Action build) => LocationTests.Open(build);
        static void SwitchTo(string scene) => LocationTests.SwitchTo(scene);

        /// <summary>The player takes the item and lets it go over a place of the scene (a slot's place: on the slot).</summary>
        static void Put(MovableObject item, Vector3 at)
        {
            // Converts the world point once, so the drag and the drop both happen at the same
            // screen position.
            var screen = LocationScene.ScreenPoint(at);
            Hand.StartDrag(item);
            Hand.Drag(screen);
            Hand.Drop(screen);
            // After the drop, one frame runs so that slot and controller reactions have happened
            // before the caller asserts.
            EngineHost.RunFrame();
        }
        /// <summary>
        /// Drops onto the slot's own world position, which is the place the slot's drop detector
        /// covers.
        /// </summary>
        static void Put(MovableObject item, Component slot) => Put(item, slot.transform.position);

        static bool Playing(Transform at, Sound sound)
        {
            // Expects each playing sound as a child named "Sound." plus the enum name. If that
            // child is absent, the sound counts as not playing instead of throwing.
            var source = at.Find("Sound." + sound);
            return source != null && source.GetComponent<AudioSource>().isPlaying;
        }

        /// <summary>
        /// Compares by distance with a tolerance of 0.001, and the failure message shows both
        /// vectors.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3, expected + " != " + actual);

        /// <summary>
        /// The Roasted container is added first and the Color container only when a colour is
        /// given, so bread built with color null has no Color container at all.
        /// </summary>
        static MovableObject Bread(float x, string roasted = "", string color = null)
        {
            var bread = LocationScene.Movable("Bread", new Vector3(x, 0, 0));
            LocationScene.States(bread.gameObject, "Roasted", roasted, "Roasted");
            if (color != null) LocationScene.States(bread.gameObject, "Color", color, "Red");
            return bread;
        }

        /// <summary>A character whose animator has the body state, with a right hand.</summary>
        static HandSlotDropDetector Character(float x, CharacterBodyState state)
        {
            var bear = LocationScene.Movable("CHA_Bear", new Vector3(x, 0, 0), typeof(CharacterMovableObject), typeof(Animator), typeof(HandLessCharAnimationController));
            // Stand comes first in the list next to the requested state. The double bass and
            // fishing tests expect the bear to return to Stand when the item leaves its hand.
            Set(bear.GetComponent<HandLessCharAnimationController>(), "_bodyStates", new List<CharacterBodyState> { CharacterBodyState.Stand, state });
            // The returned slot is the hand itself, so a test drops items on the character by
            // passing this detector to Put.
            return LocationScene.Slot<HandSlotDropDetector>(bear.gameObject, "RightHand", new Vector3(0.5f, 1, 0));
        }

        [Fact]
        public void ToasterRoastsBreadRefusesPaintedBreadRoastsRestoredBreadAtOnceAndIsEatenWithTheToast()
        {
            MovableObject toaster = null, bread = null, painted = null, restored = null;
            SlotDropDetector slot = null, mouth = null;
            // Single throws if the item has no Roasted container or more than one, so the check
            // also proves there is exactly one.
            string Roasted(MovableObject item) => item.GetComponents<StatesContainer>().Single(c => c.ContainerGroup == "Roasted").CurrentState;
            MovableObject UnpaintedBread(float x) // its Color container before its Roasted one
            {
                // With Color added first, a lookup that took the first StatesContainer would find
                // Color. The Roasted state therefore has to be found by its group.
                var item = LocationScene.Movable("Bread", new Vector3(x, 0, 0));
                LocationScene.States(item.gameObject, "Color", "", "Red");
                LocationScene.States(item.gameObject, "Roasted", "", "Roasted");
                return item;
            }
            Open(() =>
            {
                LocationScene.Build();
                toaster = LocationScene.Movable("Toaster", Vector3.zero, typeof(TosterController));
                var controller = toaster.GetComponent<TosterController>();
                // The slot is created inside the argument so the local is assigned in the same
                // step that wires it into the controller.
                Set(controller, "_slot", slot = LocationScene.Slot<SlotDropDetector>(toaster.gameObject, "Slot", Vector3.up));
                // The put-in curve runs from 0 to -1 and the put-out curve from 0 to 1. The test
                // later expects the slot's local y to fall below 0.9 and then to settle back at 1.
                Set(controller, "_putIn", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, -1)));
                Set(controller, "_putOut", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)));
                bread = UnpaintedBread(-2);
                // This bread is already roasted and red. It is the one the toaster must refuse.
                painted = Bread(-4, "Roasted", "Red");
                restored = UnpaintedBread(-6);
                // The mouth belongs to a static bear at x 3 and is a consuming slot. The whole
                // toaster is dropped on it later.
                mouth = LocationScene.Slot<ConsumeSlotDropDetector>(LocationScene.Static("CHA_Bear", new Vector3(3, 0, 0)), "Mouth", Vector3.up);
            });

            // A refused item is not attached. It is expected back at its start, (-4, 0, 0), and
            // the toaster still carries no item flags.
            Put(painted, slot);
            Assert.Null(slot.AttachedMovableObject);
            Near(new Vector3(-4, 0, 0), painted.transform.position);
            Assert.Equal(ItemType.None, toaster.ItemCurrentFlags);

            // An accepted bread is attached at once and the push clip plays.
            Put(bread, slot);
            Assert.Same(bread, slot.AttachedMovableObject);
            Assert.Contains("ToasterPush", EngineHost.PlayedClips);
            // After 15 frames the slot has moved down but the bread is not yet roasted, so
            // roasting finishes only after the slot's trip.
            EngineHost.RunFrames(15);
            Assert.True(slot.transform.localPosition.y < 0.9f);
            Assert.Equal("", Roasted(bread));
            // The Food flag marks the end of roasting. By then the bread is roasted and the slot
            // is back at local y 1, within 3 decimals.
            Frames.Until(() => toaster.ItemCurrentFlags == ItemType.Food);
            Assert.Equal("Roasted", Roasted(bread));
            Assert.Equal(1f, slot.transform.localPosition.y, 3);

            // Feeding the toaster to the mouth clears its flags and empties its slot at once,
            // while the bread inside is destroyed only over later frames.
            Put(toaster, mouth);
            Assert.Equal(ItemType.None, toaster.ItemCurrentFlags);
            Assert.Null(slot.AttachedMovableObject);
            // Unity's overloaded == makes a destroyed object compare equal to null, which is what
            // this wait relies on.
            Frames.Until(() => bread == null);

            // Setting State to a string that ends with the toaster's slot path puts the third
            // bread straight back into the slot. One frame later it is expected to be attached,
            // already roasted, with the toaster flagged as Food again.
            restored.State = "0;0;0;Toaster-scene|Slot";
            EngineHost.RunFrame();
            Assert.Same(restored, slot.AttachedMovableObject);
            Assert.Equal("Roasted", Roasted(restored));
            Assert.Equal(ItemType.Food, toaster.ItemCurrentFlags);
        }

        [Fact]
        public void SkewersCookAndFryOnlyWhileTheBurnerIsLit()
        {
            BurnerController burner = null;
            ConsumeSlotDropDetector skewerSlot = null, fireSlot = null;
            MovableObject shashlik = null;
            Open(() =>
            {
                LocationScene.Build();
                // One static grill carries both the burner and the skewer controller, and the
                // skewer controller is wired to that same burner.
                var grill = LocationScene.Static("Grill", Vector3.zero, typeof(BurnerController), typeof(SkewerController));
                var skewers = grill.GetComponent<SkewerController>();
                Set(skewers, "_burner", burner = grill.GetComponent<BurnerController>());
                Set(skewers, "_skewerSlots", new[] { skewerSlot = LocationScene.Slot<ConsumeSlotDropDetector>(grill, "SkewerSlot", Vector3.up) });
                Set(skewers, "_fireSlot", fireSlot = LocationScene.Slot<ConsumeSlotDropDetector>(grill, "FireSlot", new Vector3(0, 2, 0)));
                // The fire slot starts inactive. The test expects SetFire to switch it on and off.
                fireSlot.gameObject.SetActive(false);
                shashlik = LocationScene.Movable("Shashlik", new Vector3(-3, 0, 0));
                // The shashlik starts in the empty state, with Fried and Burnt as its later
                // states.
                LocationScene.States(shashlik.gameObject, "Roasted", "", "Fried", "Burnt");
            });
            // The shashlik has only one StatesContainer, so GetComponent finds the Roasted one.
            var states = shashlik.GetComponent<StatesContainer>();

            Put(shashlik, skewerSlot);
            Assert.Same(shashlik, skewerSlot.AttachedMovableObject);
            // Thirty frames on the unlit grill leave the skewer uncooked and silent.
            EngineHost.RunFrames(30);
            Assert.Equal("", states.CurrentState);
            Assert.False(Playing(burner.transform, Sound.FryUp));

            // No frame runs after lighting. The state change to Fried and the FryUp sound are
            // expected to happen within the SetFire call itself.
            burner.SetFire(true);
            Assert.True(fireSlot.gameObject.activeSelf);
            Assert.Equal("Fried", states.CurrentState);
            Assert.True(Playing(burner.transform, Sound.FryUp));

            // Putting the fire out stops the sound and hides the fire slot, and the shashlik keeps
            // the state it already reached.
            burner.SetFire(false);
            Assert.False(fireSlot.gameObject.activeSelf);
            Assert.False(Playing(burner.transform, Sound.FryUp));
        }

        [Fact]
        public void SpellTankCastsTheSpellOfTheObjectConsumesItAndStaysClosedUntilTheEffectEnds()
        {
            SpellTankController tank = null;
            GameObject bubbles = null;
            MovableObject potion = null, second = null;
            Open(() =>
            {
                LocationScene.Build();
                var cauldron = LocationScene.Static("Cauldron", Vector3.zero);
                // The tank is itself the drop slot, so items are put directly on the controller
                // component.
                tank = LocationScene.Slot<SpellTankController>(cauldron, "SpellTank", Vector3.up);
                Set(tank, "_bubblesFx", bubbles = new GameObject("Bubbles"));
                Set(tank, "_soundFx", new GameObject("BubblesSound"));
                // The spell carries the name Potion, the same name as both items. It turns off the
                // bubbles and parents a rain effect to the camera.
                var spell = new SpellContainer { Name = "Potion", SpellFx = LocationScene.Effect("Sparkles", 1), CameraPlaneFxPrefab = new GameObject("Rain"), Sound = Sound.PaintMix, DisableBubbles = true };
                Set(tank, "_spells", new[] { spell });
                potion = LocationScene.Movable("Potion", new Vector3(-3, 0, 0));
                second = LocationScene.Movable("Potion", new Vector3(-5, 0, 0));
            });

            // After the drop the spell's sound has played, the bubbles are off, a clone of the
            // rain prefab is under the main camera, and the tank refuses further drops with
            // nothing attached.
            Put(potion, tank);
            Assert.Contains("PaintMix", EngineHost.PlayedClips);
            Assert.False(bubbles.activeSelf);
            Assert.NotNull(Camera.main.transform.Find("Rain(Clone)"));
            Assert.False(tank.AcceptEnabled);
            Assert.Null(tank.AttachedMovableObject);
            // While the tank is closed, the second potion is refused and returns to (-5, 0, 0).
            Put(second, tank);
            Near(new Vector3(-5, 0, 0), second.transform.position);
            // First the consumed potion is destroyed. Only later does the tank accept again and
            // turn its bubbles back on.
            Frames.Until(() => potion == null);
            Frames.Until(() => tank.AcceptEnabled);
            Assert.True(bubbles.activeSelf);
            // The rain clone is expected to be gone one frame after the tank reopens.
            EngineHost.RunFrame();
            Assert.Null(Camera.main.transform.Find("Rain(Clone)"));
        }

        [Fact]
        public void ClosingTheSwitchRunsTheTrainOnlyWithAnEngineAndTheSecondWagonMovesUp()
        {
            AnimationOpenCloseSwitch toggle = null;
            // Index 0 is the engine and indices 1 and 2 are wagons, for both the slots and the
            // cars.
            var slots = new TrainSlotDropDetector[3];
            var cars = new MovableObject[3];
            Open(() =>
            {
                LocationScene.Build();
                var road = LocationScene.Static("Railroad", new Vector3(0, -1, 0), typeof(RailroadController));
                var railroad = road.GetComponent<RailroadController>();
                Set(railroad, "_openClose", toggle = LocationScene.Static("Switch", new Vector3(-8, 0, 0), typeof(Animator), typeof(AnimationOpenCloseSwitch)).GetComponent<AnimationOpenCloseSwitch>());
                var fields = new[] { "_trainSlot", "_firstWagonSlot", "_secondWagonSlot" };
                // All walkers share one closed path of four corners at height -1, at z 1 and z 0
                // between x -4 and x 4.
                var path = LocationScene.Path(new Vector3(-4, -1, 1), new Vector3(4, -1, 1), new Vector3(4, -1, 0), new Vector3(-4, -1, 0));
                for (var i = 0; i < 3; i++)
                {
                    var walker = new GameObject("Walker" + i, typeof(SplineWalker), typeof(AlignHelper));
                    walker.transform.SetParent(road.transform, false);
                    // Walker i starts at local x 2i and path distance 13 - 2i. The three walkers
                    // sit at 13, 11 and 9, two units apart.
                    walker.transform.localPosition = new Vector3(2 * i, 0, 0);
                    Set(walker.GetComponent<SplineWalker>(), "_points", path);
                    Set(walker.GetComponent<SplineWalker>(), "_distance", 13f - 2 * i);
                    Set(railroad, fields[i], slots[i] = LocationScene.Slot<TrainSlotDropDetector>(walker, "Slot", Vector3.up));
                    // The cars start at x -2, -4 and -6, and only car 0 is named Engine.
                    cars[i] = LocationScene.Movable(i == 0 ? "Engine" : "Wagon", new Vector3(-2 - 2 * i, 0, 0), typeof(Animator), typeof(SingleActionAnimationController));
                }
            });
            // A car counts as running only when its walker moves at speed 1, its alignment is
            // applied and its animator's Play flag is set.
            Func<int, bool> running = i => slots[i].SplineWalker.Speed == 1 && slots[i].GetAlignController().ApplyAlign && cars[i].GetComponent<Animator>().GetBool("Play");

            // With only the wagons loaded, closing the switch does not start them, and the switch
            // is opened again before the engine goes in.
            Put(cars[1], slots[1]);
            Put(cars[2], slots[2]);
            toggle.Toggle();
            Assert.True(toggle.Closed);
            Assert.False(running(1));
            toggle.Toggle();

            // With the engine in place, closing the switch sets the animator's Closed flag and all
            // three cars run.
            Put(cars[0], slots[0]);
            toggle.Toggle();
            Assert.True(toggle.GetComponent<Animator>().GetBool("Closed"));
            Assert.True(Enumerable.Range(0, 3).All(running));

            // Taking the first wagon away makes the second wagon move up. It ends attached to slot
            // 1 and placed at that slot, while slot 2 is empty.
            Put(cars[1], new Vector3(6, 0, 0));
            Assert.Same(cars[2], slots[1].AttachedMovableObject);
            Assert.Null(slots[2].AttachedMovableObject);
            Near(slots[1].transform.position, cars[2].transform.position);

            // After 179 frames the engine is expected at (-3, -1, 1) facing +x. Opening the switch
            // then stops it, and one more frame leaves it in place.
            EngineHost.RunFrames(179);
            var engine = slots[0].SplineWalker.transform;
            Near(new Vector3(-3, -1, 1), engine.position);
            Near(Vector3.right, engine.forward);
            toggle.Toggle();
            Assert.False(slots[0].SplineWalker.Speed == 1 || cars[0].GetComponent<Animator>().GetBool("Play"));
            EngineHost.RunFrame();
            Near(new Vector3(-3, -1, 1), engine.position);
        }

        static StaticPaintedController Painted(string name, float x, PaintedObjectEnum kind, bool mixer = false)
        {
            // Each painted object is a static with a ColorContainer and a Color states group, plus
            // a slot one unit up found later by the name Slot.
            var go = LocationScene.Static(name, new Vector3(x, 0, 0), typeof(ColorContainer));
            LocationScene.States(go, "Color", "", "WithColor");
            var painted = go.AddComponent<StaticPaintedController>();
            Set(painted, "_colorContainer", go.GetComponent<ColorContainer>());
            Set(painted, "_paintedObject", kind);
            Set(painted, "_isMixer", mixer);
            LocationScene.Slot<SlotDropDetector>(go, "Slot", Vector3.up);
            return painted;
        }

        /// <summary>
        /// Items stand at height 2, above the painted objects' slots.
        /// </summary>
        static MovableObject Item(string name, float x, params Type[] components) => LocationScene.Movable(name, new Vector3(x, 2, 0), components);

        [Fact]
        public void PaintColoursMixesAndRollsOntoSurfacesSolventClearsTheWallTakesWallpaperAndTheRollerKeepsItsColour()
        {
            StaticPaintedController wall = null, mixer = null, tray = null;
            MovableObject blue = null, yellow = null, roller = null, solvent = null, wallpaper = null;
            Open(() =>
            {
                LocationScene.Build();
                wall = Painted("Wall", 2, PaintedObjectEnum.Surface);
                Set(wall, "_clearBySolvent", true);
                Set(wall, "_wall", wall.gameObject.AddComponent<WallpaperWallController>());
                // Wallpaper is added after the Color group from Painted, so wallStates[0] is Color
                // and wallStates[1] is Wallpaper.
                LocationScene.States(wall.gameObject, "Wallpaper", "", "Flowers");
                mixer = Painted("Mixer", 4, PaintedObjectEnum.Surface, true);
                tray = Painted("Tray", 6, PaintedObjectEnum.Roller);
                blue = LocationScene.Paint("BluePaint", new Vector3(-2, 2, 0), Color.blue);
                yellow = LocationScene.Paint("YellowPaint", new Vector3(-4, 2, 0), Color.yellow);
                roller = Item("Roller", -6, typeof(ColorContainer), typeof(RollerController));
                Set(roller.GetComponent<RollerController>(), "_colorContainer", roller.GetComponent<ColorContainer>());
                Set(roller.GetComponent<RollerController>(), "_stateContainer", LocationScene.States(roller.gameObject, "Color", "", "WithColor"));
                solvent = Item("Solvent", -8, typeof(SolventController));
                wallpaper = Item("Flowers", -10);
            });
            Func<StaticPaintedController, Color> color = p => p.GetComponent<ColorContainer>().Color;
            var wallStates = wall.GetComponents<StatesContainer>();

            // Paint is not kept by the wall. The wall takes the colour and the WithColor state,
            // the 3D mix clip plays, and the paint returns to its place.
            Put(yellow, wall.transform.Find("Slot"));
            Assert.Equal(Color.yellow, color(wall));
            Assert.Equal("WithColor", wallStates[0].CurrentState);
            Assert.Contains("PaintMix3D", EngineHost.PlayedClips);
            Assert.Null(wall.transform.Find("Slot").GetComponent<SlotDropDetector>().AttachedMovableObject);
            Near(new Vector3(-4, 2, 0), yellow.transform.position);

            // The mixer combines blue and then yellow. The result is expected to be nearly pure
            // green: g above 0.9, r and b below 0.1.
            Put(blue, mixer.transform.Find("Slot"));
            Put(yellow, mixer.transform.Find("Slot"));
            var green = color(mixer);
            Assert.True(green.g > 0.9f && green.r < 0.1f && green.b < 0.1f, green.ToString());

            // The tray is a Roller object, so it passes its blue paint to the roller, and the
            // roller then paints the wall blue.
            Put(blue, tray.transform.Find("Slot"));
            Put(roller, tray.transform.Find("Slot"));
            Assert.Equal(Color.blue, roller.GetComponent<ColorContainer>().Color);
            Assert.Equal("WithColor", roller.GetComponent<StatesContainer>().CurrentState);
            Put(roller, wall.transform.Find("Slot"));
            Assert.Equal(Color.blue, color(wall));

            // Solvent resets the Color group to empty or default. The wallpaper item named Flowers
            // then sets the Wallpaper group to Flowers.
            Put(solvent, wall.transform.Find("Slot"));
            Assert.True(wallStates[0].IsEmptyOrDefault);
            Put(wallpaper, wall.transform.Find("Slot"));
            Assert.Equal("Flowers", wallStates[1].CurrentState);

            // Reloading the kitchen reruns the build callback, so wall and roller now hold the new
            // objects. The roller is expected to have kept its blue.
            SwitchTo("Map");
            SwitchTo("LOC_Kitchen");
            Assert.Equal(Color.blue, roller.GetComponent<ColorContainer>().Color);
            Put(roller, wall.transform.Find("Slot"));
            Assert.Equal(Color.blue, color(wall));
        }

        [Fact]
        public void StateFilteredSlotTakesOnlyItemsWithOneOfItsStatesInAnyOfTheirContainers()
        {
            SlotDropDetector plate = null;
            MovableObject bread = null, painted = null;
            Open(() =>
            {
                LocationScene.Build();
                var table = LocationScene.Static("Table", Vector3.zero, typeof(StateContainerSlotAcceptor));
                // The table accepts only items that have the Red state.
                Set(table.GetComponent<StateContainerSlotAcceptor>(), "StateNames", new[] { "Red" });
                plate = LocationScene.Slot<SlotDropDetector>(table, "Plate", Vector3.up);
                // This bread is roasted and has a Color container with no state, so it has no Red
                // anywhere and must be refused.
                bread = Bread(-2, "Roasted", "");
                painted = Bread(-4, "", "Red");
            });

            Put(bread, plate);
            Assert.Null(plate.AttachedMovableObject);
            Put(painted, plate);
            Assert.Same(painted, plate.AttachedMovableObject);
        }

        [Fact]
        public void SeatedCharacterGivenTheDoubleBassPlaysItWhileTheMusicFadesAndStopsWhenItIsTakenAway()
        {
            SlotDropDetector seat = null;
            HandSlotDropDetector hand = null;
            MovableObject bass = null;
            Open(() =>
            {
                LocationScene.Build();
                var stool = LocationScene.Static("Stool", Vector3.zero, typeof(ContrabassController));
                // Only items matching the Contrabass filter trigger the stool, and its sounds play
                // at the stool's transform.
                Set(stool.GetComponent<ContrabassController>(), "_specialObjectFilter", "Contrabass");
                Set(stool.GetComponent<ContrabassController>(), "_soundPoint", stool.transform);
                seat = LocationScene.Slot<SlotDropDetector>(stool, "Seat", Vector3.up);
                hand = Character(-3, CharacterBodyState.PlayingContrabass);
                bass = LocationScene.Movable("Contrabass", new Vector3(-6, 0, 0));
            });
            var bear = hand.GetComponentInParent<HandLessCharAnimationController>();
            var music = Resolve<MusicController>().GetComponent<AudioSource>();
            // The seat's parent is the stool, where the ContrabassWork sound is expected.
            var stoolAt = seat.transform.parent;

            // The bear is seated first. The bass is given to the hand only after that.
            Put(bear.GetComponent<MovableObject>(), seat);
            Put(bass, hand);
            Assert.Same(bass, hand.AttachedMovableObject);
            Assert.Equal(CharacterBodyState.PlayingContrabass, bear.BodyState);
            Assert.Equal((int)CharacterBodyState.PlayingContrabass, bear.GetComponent<Animator>().GetInteger("BodyState"));
            // The body state and the animator integer change at once, but no sound starts within
            // five frames while the animator is not in the playing state.
            EngineHost.RunFrames(5);
            Assert.False(Playing(stoolAt, Sound.ContrabassWork));

            // Forcing layer 0 into the StartPlaying state is what starts the bass sound, after
            // which the music fades to volume 0.
            EngineHost.SetAnimatorState(bear.GetComponent<Animator>(), 0, EngineHost.MakeAnimatorState("Base Layer.PlayingContrabass.StartPlaying"));
            Frames.Until(() => Playing(stoolAt, Sound.ContrabassWork));
            Frames.Until(() => music.volume == 0);

            // Putting the bass back on the ground returns the bear to Stand, stops the sound and
            // brings the music back to volume 1.
            Put(bass, new Vector3(-6, 0, 0));
            Assert.Equal(CharacterBodyState.Stand, bear.BodyState);
            Assert.False(Playing(stoolAt, Sound.ContrabassWork));
            Frames.Until(() => music.volume == 1);
        }

        [Fact]
        public void CharacterGivenTheRodFishesAndTheFishIsDraggedOffTheLine()
        {
            HandSlotDropDetector hand = null;
            MovableObject rod = null;
            Generator line = null;
            Open(() =>
            {
                // The build is passed Fish, the name the generator produces.
                LocationScene.Build("Fish");
                var pier = LocationScene.Static("Pier", Vector3.zero, typeof(FishingController));
                Set(pier.GetComponent<FishingController>(), "_specialObjectFilter", "Rod");
                LocationScene.Slot<SlotDropDetector>(pier, "Seat", Vector3.up);
                hand = Character(-3, CharacterBodyState.Fishing);
                rod = LocationScene.Movable("Rod", new Vector3(-6, 0, 0), typeof(Animator), typeof(FishingRodAnimationController));
                // The generator is a child of the rod, produces Fish at interval 1 and starts
                // paused.
                line = new GameObject("Line").AddComponent<Generator>();
                line.transform.SetParent(rod.transform, false);
                Set(line, "_objects", new[] { "Fish" });
                Set(line, "_interval", 1f);
                Set(line, "_paused", true);
            });
            var bear = hand.GetComponentInParent<HandLessCharAnimationController>();
            MovableObject fish = null;
            // The callback records the fish produced.
            line.OnGeneratedCallback += generated => fish = generated;

            // The bear is seated on the pier without a rod. Sixty frames produce no fish, since
            // the generator stays paused.
            Put(bear.GetComponent<MovableObject>(), GameObject.Find("Pier/Seat").transform.position);
            EngineHost.RunFrames(60);
            Assert.Null(fish);
            Put(rod, hand);
            Assert.Equal(CharacterBodyState.Fishing, bear.BodyState);
            Assert.True(rod.GetComponent<Animator>().GetBool("Fishing"));
            // Giving the rod is expected to log an analytics hit containing CHARACTER_USE_SPECIAL
            // together with PaperBoat.
            Assert.Contains(GoogleAnalyticsV3.getInstance().Hits, h => h.Contains("CHARACTER_USE_SPECIAL") && h.Contains("PaperBoat"));

            Frames.Until(() => fish != null);
            Assert.Equal("Fish", fish.name);
            Assert.True(bear.GetComponent<Animator>().GetBool("FishReady") && rod.GetComponent<Animator>().GetBool("FishReady"));
            // While a fish is ready, dragging the rod moves the fish instead: the fish ends at (5,
            // 0, 0), the rod stays in the hand, and both FishReady flags clear.
            Put(rod, new Vector3(5, 0, 0));
            Near(new Vector3(5, 0, 0), fish.transform.position);
            Assert.Same(rod, hand.AttachedMovableObject);
            Assert.False(bear.GetComponent<Animator>().GetBool("FishReady") || rod.GetComponent<Animator>().GetBool("FishReady"));

            // Taking the rod out of the hand pauses the generator, clears Fishing and returns the
            // bear to Stand.
            Put(rod, new Vector3(-6, 0, 0));
            Assert.True(line.Paused);
            Assert.False(rod.GetComponent<Animator>().GetBool("Fishing"));
            Assert.Equal(CharacterBodyState.Stand, bear.BodyState);
        }

        [Fact]
        public void IdleAnimationsStartAtRandomOffsets()
        {
            Open(() =>
            {
                LocationScene.Build();
                for (var i = 0; i < 2; i++)
                    LocationScene.Static("Bird" + i, new Vector3(i, 0, 0), typeof(Animator), typeof(RandomAnimationOffset));
            });
            // Reads each bird's offset float. Both must lie in 0 to 1 and differ; two equal random
            // draws would also fail this assertion.
            var offsets = new[] { "Bird0", "Bird1" }.Select(n => GameObject.Find(n).GetComponent<Animator>().GetFloat("offset")).ToArray();
            Assert.All(offsets, o => Assert.InRange(o, 0f, 1f));
            Assert.NotEqual(offsets[0], offsets[1]);
        }
    }
}
