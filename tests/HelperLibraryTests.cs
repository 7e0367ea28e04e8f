/*
 * Exercises the helper library one area at a time: the screen size, StringID comparison,
 * TypeSwitch, the Utils try helpers, XML save files, AnimatorStateHandler, CompactMaterial and the
 * inventory equip scripts. All tests except the CompactMaterial one first reset the engine host.
 * The animator test drives state changes by hand and runs frames until a condition holds, then
 * checks the exact order in which handlers fired. The equip test relies on one frame letting
 * EquipItems move its items onto an InvEquipment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using DRARITEC.Generic;
using DRARITEC.Multiresolution;
using DRARITEC.Unity;
using DRARITEC.Unity.AnimationUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HelperLibraryTests
    {
        /// <summary>
        /// Public fields so the XML round trip can write and read Name and Level.
        /// </summary>
        public class XmlSave { public string Name; public int Level; }

        [Fact]
        public void GenericUtilitiesWork()
        {
            EngineHost.Reset();
            var size = MultiresolutionManager.GetScreenSize();
            // After a reset the engine host reports a 1280 by 720 screen.
            Assert.Equal((1280, 720), (size.First, size.Second));

            // StringID equality ignores case and the spaces around the text, and converting
            // shouted back gives "LibTest Hero", the spelling hero was made with, not its own.
            StringID hero = "LibTest Hero", shouted = "  LIBTEST HERO ";
            Assert.True(hero == shouted);
            Assert.Equal("LibTest Hero", (string)shouted);
            Assert.Equal("libtest hero", shouted.ToLowcaseString());
            Assert.True(hero != "LibTest Villain" && hero.CompareTo("LibTest Villain") < 0);
            // Null and whitespace-only text both count as empty.
            Assert.True(new StringID(null).IsEmpty() && ((StringID)"  ").IsEmpty());

            string got = null;
            // Only the string case runs, and it receives the value itself, so got becomes "text";
            // the int case and the default are skipped.
            TypeSwitch.Do("text", TypeSwitch.Case<int>(() => got = "int"), TypeSwitch.Case<string>(s => got = s), TypeSwitch.Default(() => got = "other"));
            Assert.Equal("text", got);

            int a = 1, b = 2;
            Utils.Swap(ref a, ref b);
            Assert.Equal((2, 1), (a, b));
            Exception failed = null;
            // Try returns true when the action completes (a goes from 2 to 3) and false when it
            // throws, passing the exception to the handler.
            Assert.True(Utils.Try(() => a++));
            Assert.False(Utils.Try(() => throw new InvalidOperationException("no"), ex => failed = ex));
            Assert.Equal("no", failed.Message);
            Assert.Equal(3, Utils.TryFunc(() => a));
            // A throwing TryFunc yields the type's default, null for string.
            Assert.Null(Utils.TryFunc<string>(() => throw new InvalidOperationException()));

            // A unique temp directory with a Saves subfolder; the last line deletes the unique
            // parent recursively.
            var dir = Path.Combine(Path.GetTempPath(), "libtest-" + Guid.NewGuid().ToString("N"), "Saves");
            XmlUtils.SaveFile(dir, "slot1", new XmlSave { Name = "Hero", Level = 7 });
            var loaded = XmlUtils.LoadFile<XmlSave>(dir, "slot1");
            Assert.Equal(("Hero", 7), (loaded.Name, loaded.Level));
            // Loading a slot that was never saved returns null.
            Assert.Null(XmlUtils.LoadFile<XmlSave>(dir, "slot2"));
            var read = XmlUtils.ReadFromStream<XmlSave>(new MemoryStream(Encoding.UTF8.GetBytes("<XmlSave><Name>Mage</Name><Level>3</Level></XmlSave>")));
            Assert.Equal(("Mage", 3), (read.Name, read.Level));
            Directory.Delete(Path.GetDirectoryName(dir), true);
        }

        [Fact]
        public void AnimatorStateHandlerFiresHandlersPerLayerAndSetsSpeedFromCurves()
        {
            EngineHost.Reset();
            var animator = new GameObject("Hero").AddComponent<Animator>();
            var handler = new AnimatorStateHandler(animator, new List<SpeedCurveParameters>
            {
                // speed = 1 + normalizedTime while jumping; 0.5 while landing
                new SpeedCurveParameters("Base Layer.Jump", new AnimationCurve(new Keyframe(0f, 1f, 1f, 1f), new Keyframe(1f, 2f, 1f, 1f))),
                new SpeedCurveParameters("Base Layer.Land", new AnimationCurve(new Keyframe(0f, 0.5f))),
            });
            var log = new List<string>();
            handler.AddEnterHandler("Base Layer.Jump", () => log.Add("enter jump"));
            handler.AddLeaveHandler("Base Layer.Jump", () => log.Add("leave jump"));
            // This handler fires once the Jump state's normalized time reaches 0.5.
            handler.AddHandler("Base Layer.Jump", () => log.Add("half jump"), 0.5f);
            handler.AddEnterHandler("Base Layer.Land", () => log.Add("enter land"));
            handler.AddTaggedEnterHandler("Air", () => log.Add("enter air"));
            handler.AddTaggedLeaveHandler("Air", () => log.Add("leave air"));
            handler.AddEnterHandler("Arms.Wave", () => log.Add("enter wave"));
            handler.OnTransitionBegin += (anim, layer) => log.Add("transition " + layer);

            EngineHost.SetAnimatorState(animator, 0, EngineHost.MakeAnimatorState("Base Layer.Jump", tag: "Air"));
            // Update is called on every frame until the half-way handler runs, which is how the
            // handler sees time advance.
            Frames.Until(() => { handler.Update(); return log.Contains("half jump"); });
            var jump = animator.GetCurrentAnimatorStateInfo(0);
            Assert.InRange(jump.normalizedTime, 0.5f, 0.6f);
            // The speed follows the Jump curve at the current time: for a normalized time of 0.55
            // the speed is 1.55, compared to four decimals.
            Assert.Equal(1f + jump.normalizedTime, animator.speed, 4);
            Frames.Until(() => { handler.Update(); return animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.9f; });

            // During the transition to Land, Update fires the Land enter handler and a layer-0
            // transition, and the speed switches to the Land curve's 0.5.
            EngineHost.SetAnimatorState(animator, 0, animator.GetCurrentAnimatorStateInfo(0), EngineHost.MakeAnimatorState("Base Layer.Land"));
            handler.Update();
            Assert.Equal(0.5f, animator.speed);
            // Only when Land is the layer's sole state do the tagged and named leave handlers for
            // Jump fire.
            EngineHost.SetAnimatorState(animator, 0, EngineHost.MakeAnimatorState("Base Layer.Land", 0.1f));
            handler.Update();
            EngineHost.SetAnimatorState(animator, 1, EngineHost.MakeAnimatorState("Arms.Wave"));
            handler.Update();
            // Tagged handlers fire before named ones on the same change, and a state change on
            // layer 1 reports transition 1.
            Assert.Equal(new[] { "enter air", "enter jump", "transition 0", "half jump", "enter land", "transition 0",
                "leave air", "leave jump", "enter wave", "transition 1" }, log);
        }

        [Fact]
        public void CompactMaterialLoadsItsShaderAndTexture()
        {
            var image = new Texture2D(2, 1);
            image.SetPixels(new[] { new Color(1f, 0f, 0f), new Color(0f, 0f, 1f) });
            var asset = ScriptableObject.CreateInstance<CompactMaterial>();
            // As the asset's serialized data sets it.
            typeof(CompactTexture).GetField("_imageData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(asset, image.EncodeToPNG());
            asset.Shader = Shader.Find("Unlit/Texture");

            Material first = asset.LoadMaterial(), second = asset.LoadMaterial();
            Assert.Same(asset.Shader, first.shader);
            var texture = (Texture2D)first.mainTexture;
            Assert.Equal((2, 1), (texture.width, texture.height));
            // Pixel (1, 0) is the blue one, showing the PNG was decoded in order.
            Assert.Equal(new Color(0f, 0f, 1f), texture.GetPixel(1, 0));
            // Each LoadMaterial call builds its own texture, so two calls never share one.
            Assert.NotSame(texture, second.mainTexture);
        }

        [Fact]
        public void EquipScriptsEquipItemsOnAnInvEquipment()
        {
            EngineHost.Reset();
            var db = new GameObject("Database").AddComponent<InvDatabase>();
            InvBaseItem helm = new InvBaseItem { id = 10, name = "Helm", slot = InvBaseItem.Slot.Head, minItemLevel = 3, maxItemLevel = 5 },
                sword = new InvBaseItem { id = 20, name = "Sword", slot = InvBaseItem.Slot.Weapon };
            db.items.AddRange(new[] { helm, sword });

            var hero = new GameObject("Hero");
            // Id 99 matches no item in the database; only the helm, id 10, is expected in the head
            // slot.
            hero.AddComponent<EquipItems>().itemIDs = new[] { 10, 99 };
            EngineHost.RunFrame();
            var equipment = hero.GetComponent<InvEquipment>();
            // After one frame, EquipItems has removed itself and left an InvEquipment holding the
            // helm at a level between its min of 3 and max of 5.
            Assert.Null(hero.GetComponent<EquipItems>());
            Assert.Same(helm, equipment.GetItem(InvBaseItem.Slot.Head).baseItem);
            Assert.InRange(equipment.GetItem(InvBaseItem.Slot.Head).itemLevel, 3, 5);

            var headSlot = new GameObject("Head slot").AddComponent<UIEquipmentSlot>();
            headSlot.equipment = equipment;
            headSlot.slot = InvBaseItem.Slot.Head;
            NGUIHost.Click(headSlot.gameObject);   // forwarded to the head slot: the helm is taken into the hand
            Assert.Null(equipment.GetItem(InvBaseItem.Slot.Head));

            var button = new GameObject("Random").AddComponent<EquipRandomItem>();
            button.equipment = equipment;
            NGUIHost.Click(button.gameObject);
            var equipped = equipment.GetItem(InvBaseItem.Slot.Head) ?? equipment.GetItem(InvBaseItem.Slot.Weapon);
            // The equipped item's id serves as an index into db.items, so with the helm at index 0
            // and the sword at index 1 it must be 0 or 1 for the check to hold.
            Assert.Same(db.items[equipped.id], equipped.baseItem);
        }
    }
}
