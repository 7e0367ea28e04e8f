/*
 * Turns game, editor, banner and purchase events into named analytics events, each with a category
 * and a key/value payload, and passes each one to every sender in a list that Init builds from the
 * injected Google Analytics sender. Most public methods build a dictionary and go through
 * SendEvent, which triggers Init on first use. SceneStart and SuccessPurchase call the senders
 * directly instead. The collector keeps state between calls: the scene from SceneStart tags most
 * payloads, the character from EditorCharacterSelected tags editor events, and the time stored by
 * StartPurchase is reused by DenyPurchase and SuccessPurchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DRARITEC.Crafties.CharEditor;
using DRARITEC.Crafties.Config;
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Drop;
using DRARITEC.IAP;
using QuaroLor;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.Statistics
{
    /// <summary>
    /// Fans analytics events out to every registered sender and stamps most of them with the
    /// current scene; any public call but Dispose initializes lazily, so no caller has to call Init
    /// first.
    /// </summary>
    public class StatsCollector
    {
        /// <summary>
        /// Scene name from the last SceneStart call; null until then, so events sent earlier carry
        /// a null "scene" value.
        /// </summary>
        private string _scene;
        /// <summary>
        /// Character from the last EditorCharacterSelected call; the tool, texture and photo events
        /// report it, and it is null before any selection.
        /// </summary>
        private string _editorCharacter;
        /// <summary>
        /// Built only in Init and holding just the injected sender, so every fan-out loop below
        /// reaches that one sender.
        /// </summary>
        private List<IStatSender> _senders;
        /// <summary>
        /// Set by StartPurchase and read by DenyPurchase and SuccessPurchase; it is the default
        /// DateTime until a purchase starts.
        /// </summary>
        private DateTime _purchaseStartTime;
        /// <summary>
        /// Guards Init against running twice, which would send registration and login again.
        /// </summary>
        private bool _inited;

        /// <summary>
        /// Filled by UnityDI through the named binding; it must be set before the first public
        /// call, because Init adds it to the sender list.
        /// </summary>
        [Dependency("GoogleAnalytics")]
        public IStatSender GaStatSender
        {
            private get; set;
        }

        public StatsCollector()
        {
        }

        /// <summary>
        /// Registers the senders, then initializes each one, sends registration only on a first
        /// run, and sends a login on every Init, in that order.
        /// </summary>
        public void Init()
        {
            if (_inited) return;

            _senders = new List<IStatSender>();
            _senders.Add(GaStatSender);

            // The flag is set before the senders run, so a sender that calls back into this
            // collector skips Init and uses the list already built.
            _inited = true;

            foreach (var sender in _senders) sender.Init();
            if (GameMain.FirstRun) foreach (var sender in _senders) { sender.SendRegistration(); }
            foreach (var sender in _senders) { sender.SendLogin(); }
        }

        public void Dispose()
        {
            // Before Init there are no senders, so there is nothing to dispose.
            if (!_inited) return;
            foreach (var sender in _senders) sender.Dispose();
        }

        public void ButtonPush(string button)
        {
            SendEvent("BUTTON_PUSH", Category.UI, new Dictionary<string, object>()
                {
                    {"button", button},
                    {"scene", _scene}
                });
        }

        public void SceneStart(string scene)
        {
            // SceneStart calls the senders directly instead of going through SendEvent, so it has
            // to do the lazy Init itself.
            if (!_inited) Init();
            foreach (var sender in _senders) sender.SceneStart(scene);
            // The scene is stored after the senders are told, so an event raised from inside a
            // sender's SceneStart still carries the previous scene.
            _scene = scene;
        }

        public void SendHintDesireSatisfactionEvent(string hint)
        {
            SendEvent("HINT_DESIRE_SATISFACTION", Category.Hints, new Dictionary<string, object>()
            {
                {"hint", hint},
                {"scene", _scene}
            });
        }

        public void ItemTap(GameObject go)
        {
            SendEvent("ITEM_TAP", Category.Items, new Dictionary<string, object>()
            {
                {"item", GetGameDesignerName(go)},
                {"scene", _scene}
            });
        }

        /// <summary>
        /// Banner events carry no scene; the show time is passed through as given.
        /// </summary>
        public void BannerShown(string bannerId, int bannerShowtime)
        {
            SendEvent("BANNER_SHOW", Category.Banners, new Dictionary<string, object>()
                {
                    {"bannerId", bannerId},
                    {"bannerShowtime", bannerShowtime}
                });
        }

        public void BannerClicked(string bannerId, int bannerShowtime)
        {
            SendEvent("BANNER_CLICK", Category.Banners, new Dictionary<string, object>()
                {
                    {"bannerId", bannerId},
                    {"bannerShowtime", bannerShowtime}
                });
        }

        /// <summary>
        /// Sends BANNER_TRANSFER under the Banners category, with the same payload as the other
        /// banner events.
        /// </summary>
        public void StoreOpened(string bannerId, int bannerShowtime)
        {
            SendEvent("BANNER_TRANSFER", Category.Banners, new Dictionary<string, object>()
                {
                    {"bannerId", bannerId},
                    {"bannerShowtime", bannerShowtime}
                });
        }

        /// <summary>
        /// Returns the enclosing MovableObject's name if there is one, else the enclosing
        /// StaticObject's name, else the object's own name. GetComponentInParent also checks go
        /// itself, so tapping a child named Lid under a movable Teapot reports "Teapot".
        /// </summary>
        private string GetGameDesignerName(GameObject go)
        {
            var itemName = go.name;

            var movableItem = go.GetComponentInParent<MovableObject>();
            var staticItem = go.GetComponentInParent<StaticObject>();

            if (movableItem != null)
                itemName = movableItem.name;
            else if (staticItem != null)
                itemName = staticItem.name;

            return itemName;
        }

        /// <summary>
        /// Joins the CurrentState of every StatesContainer on go or below it with ", ". For
        /// example, two containers in states Red and Full give "Red, Full", and no containers give
        /// an empty string.
        /// </summary>
        private string GetAllStates(GameObject go)
        {
            return string.Join(", ", go.GetComponentsInChildren<Manipulation.StatesContainers.StatesContainer>().Select(sc => sc.CurrentState).ToArray());
        }

        /// <summary>
        /// Unlike ItemTap, this reports mo's own name rather than the name of an enclosing item,
        /// plus its joined states.
        /// </summary>
        public void ItemCraft(GameObject mo)
        {
            SendEvent("CRAFT_ITEM", Category.Items, new Dictionary<string, object>()
            {
                {"item", mo.name},
                {"state", GetAllStates(mo) },
                {"scene", _scene}
            });
        }

        /// <summary>
        /// Tagged with the editor character rather than the scene.
        /// </summary>
        public void EditorToolSelected(ToolType toolType)
        {
            SendEvent("EDITOR_TOOL", Category.Editor, new Dictionary<string, object>()
                {
                    {"tool", toolType.ToString()},
                    {"character", _editorCharacter}
                });
        }

        /// <summary>
        /// Remembers the character so that later editor events are tagged with it.
        /// </summary>
        public void EditorCharacterSelected(string character)
        {
            _editorCharacter = character;

            SendEvent("EDITOR_CHARACTER", Category.Editor, new Dictionary<string, object>() { { "character", character } });
        }

        public void EditorTextureSelected()
        {
            SendEvent("EDITOR_TEXTURE", Category.Editor, new Dictionary<string, object>() { { "character", _editorCharacter } });
        }

        public void EditorPhotoUsed()
        {
            SendEvent("EDITOR_PHOTO", Category.Editor, new Dictionary<string, object>() { { "character", _editorCharacter } });
        }

        public void EditorPhotoLibUsed()
        {
            SendEvent("EDITOR_PHOTO_LIB", Category.Editor, new Dictionary<string, object>() { { "character", _editorCharacter } });
        }

        /// <summary>
        /// Sends one character event for charMo, then one item event for each MovableObject nested
        /// under it; push picks the IN_STOCK or OUT_OF_STOCK names for all of them. A character
        /// holding two items sends three events.
        /// </summary>
        public void CharPanel(CharacterMovableObject charMo, bool push)
        {
            var eventName = push ? "CHARACTER_IN_STOCK" : "CHARACTER_OUT_OF_STOCK";
            SendEvent(eventName, Category.Characters, new Dictionary<string, object>()
            {
                {"character", charMo.name},
                {"scene", _scene}
            });

            // GetComponentsInChildren also returns charMo's own component, so the filter keeps the
            // character from being counted again as an item.
            foreach (var mo in charMo.GetComponentsInChildren<MovableObject>().Where(mo => mo != charMo))
            {
                eventName = push ? "ITEM_IN_STOCK" : "ITEM_OUT_OF_STOCK";
                SendEvent(eventName, Category.Items, new Dictionary<string, object>()
                {
                    {"item", mo.name},
                    {"scene", _scene}
                });
            }
        }

        public void CharacterSlotUsed(SlotDropDetector slot, MovableObject mobject, string character)
        {
        }

        /// <summary>
        /// When the slot sits under a character, the slot name picks a hand, head, drink or eat
        /// event. Otherwise the event is CHARACTER_SLOT or ITEM_SLOT, depending on whether the
        /// placed object is a character.
        /// </summary>
        public void SlotUsed(SlotDropDetector slot, MovableObject mobject)
        {
            var slotCharacter = slot.GetComponentInParent<MovableObject>();
            var charUsed = slotCharacter != null && slotCharacter is CharacterMovableObject;
            // True when the object being placed is itself a character.
            var itemUsed = mobject is CharacterMovableObject;
            var dataDict = new Dictionary<string, object>()
            {
                {"scene", _scene}
            };

            if (charUsed)
            {
                dataDict.Add("character", slotCharacter.name);
                dataDict.Add("item", mobject.name);
                // Slot names other than RightHand, LeftHand, Head and Mouth fall through every
                // branch, so no event is sent for them.
                if (slot.name == "RightHand" || slot.name == "LeftHand")
                {
                    SendEvent("CHARACTER_ARM_GET_ITEM", Category.Characters, dataDict);
                }
                else if (slot.name == "Head")
                {
                    SendEvent("CHARACTER_HEAD_GET_ITEM", Category.Characters, dataDict);
                }
                else if (slot.name == "Mouth")
                {
                    // Liquid containers count as drinking and add their joined states as "color";
                    // anything else counts as eating.
                    if (ItemTypeHelper.HasFlag(mobject.ItemCurrentFlags, ItemType.LiquidContainer))
                    {
                        dataDict.Add("color", GetAllStates(mobject.gameObject));
                        SendEvent("CHARACTER_DRINK", Category.Characters, dataDict);
                    }
                    else
                    {
                        SendEvent("CHARACTER_EAT", Category.Characters, dataDict);
                    }
                }
            }
            else
            {
                // The slot is reported by the name GetGameDesignerName resolves for it, usually
                // the item that holds the slot.
                dataDict.Add("slot", GetGameDesignerName(slot.gameObject));
                dataDict.Add(itemUsed ? "character" : "item", mobject.name);
                SendEvent(itemUsed ? "CHARACTER_SLOT" : "ITEM_SLOT", itemUsed ? Category.Characters : Category.Items, dataDict);
            }
        }

        public void SpecialUsed(string charName, string slotName)
        {
            SendEvent("CHARACTER_USE_SPECIAL", Category.Characters, new Dictionary<string, object>()
                {
                    {"character", charName},
                    {"slot", slotName},
                    {"scene", _scene}
                });
        }

        /// <summary>
        /// Stores the start time that DenyPurchase and SuccessPurchase later report. A fractional
        /// price is truncated by the int cast, so 2.99 becomes 2.
        /// </summary>
        public void StartPurchase(IProduct product)
        {
            _purchaseStartTime = DateTime.Now;
            SendEvent("START_PURCHASE", Category.InApp, new Dictionary<string, object>()
                {
                    {"product", product.Id},
                    {"price", (int)product.Price},
                    {"currency", product.Currency},
                    {"purchaseStartTime", _purchaseStartTime.ToUnixTimestamp()},
                    {"fromShop", true},
                    {"scene", _scene}
                });
        }

        /// <summary>
        /// Reports the start time of the most recent StartPurchase, whichever product that was for.
        /// </summary>
        public void DenyPurchase(IProduct product)
        {
            SendEvent("DENY_PURCHASE", Category.InApp, new Dictionary<string, object>()
            {
                { "product", product.Id },
                { "purchaseStartTime", _purchaseStartTime.ToUnixTimestamp() },
                { "scene", _scene }
            });
        }

        /// <summary>
        /// Goes to the senders' SendPurchase rather than SendEvent, so it does its own lazy Init.
        /// </summary>
        public void SuccessPurchase(IProduct product)
        {
            if (!_inited) Init();
            foreach (var sender in _senders) sender.SendPurchase(product, _purchaseStartTime);
        }

        /// <summary>
        /// Shared path for all the generic events: it initializes on first use, then hands the same
        /// dictionary instance to each sender.
        /// </summary>
        private void SendEvent(string eventName, Category category, IDictionary<string, object> data)
        {
            if (!_inited) Init();
            foreach (var sender in _senders) sender.SendEvent(eventName, category, data);
        }
    }
}
