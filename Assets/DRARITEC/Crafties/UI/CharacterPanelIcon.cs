/*
 * Shows one character in the character panel as a draggable NGUI icon and moves that character
 * between the panel and the game world. CharacterPanelPopup creates the icon and calls Init, which
 * parks the character's object off screen under a shared helper and fills the hand and head slot
 * previews. Dragging a locked icon asks the UI state machine to start a purchase instead. Dragging
 * an unlocked icon over the main camera while the UI is Playing hands the object to
 * GestureController, records the current scene for it and destroys the icon. If the object is
 * later dropped out of the scene, the popup is asked to take it back.
 */
using System;
using System.Linq;
using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.Statistics;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.Manipulation;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Manipulation.Drop;
using FSM;
using NodeCanvas.StateMachines;
using UnityEngine;
using UnityDI;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Serializable pair of a character name and a scene name.
    /// </summary>
    [Serializable]
    public class CharInfo
    {
        public string Name;
        public string OriginalScene;
    }

    public class CharacterPanelIcon : UIDragDropItem
    {
        public delegate void OnIconMoved(CharacterPanelIcon icon);

        private CharacterPanelPopup _characterPanelPopup;
        [SerializeField]
        private GameObject _character;
        [SerializeField]
        private CharacterSlotView _characterSlotLeftHand;
        [SerializeField]
        private CharacterSlotView _characterSlotRightHand;
        [SerializeField]
        private CharacterSlotView _characterSlotHead;

        /// <summary>
        /// Raised with this icon just before it destroys itself after handing its character to the
        /// game.
        /// </summary>
        public event OnIconMoved OnIconMovedCallback = null;
        /// <summary>
        /// True from the handoff to the game until a drop out of the scene brings the character
        /// back; while it is set, drag moves and releases are ignored.
        /// </summary>
        private bool _iconMovedToGame;

        private MovableObject _movableObject;
        /// <summary>
        /// X position where the parked object waits; it is also used to park the object again after
        /// it returns.
        /// </summary>
        private float _offScreenPositionX;
        /// <summary>
        /// Init recomputes this: an icon whose GameObject name contains CharacterPanelLockedIcon is
        /// locked.
        /// </summary>
        private bool _isLocked = true;


        [Dependency("UiFsm")]
        public FSMOwner UiFsm
        {
            protected get;
            set;
        }

        [Dependency]
        public GestureController GestureController
        {
            private get;
            set;
        }

        [Dependency]
        public ObjectIndexer ObjectIndexer
        {
            private get;
            set;
        }

        [Dependency]
        public SceneController SceneController { private get; set; }

        [Dependency]
        public AnimatedZoomHelper ZoomHelper
        {
            private get;
            set;
        }

        [Dependency]
        public StatsCollector Stats
        {
            private get;
            set;
        }

        [Dependency]
        public UIController UiController
        {
            private get;
            set;
        }
        /// <summary>
        /// Dependencies are injected before the event subscriptions that use them; OnDestroy
        /// removes the same three subscriptions.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            UnityDI.SceneObjectBinding.SceneObject.Builder.BuildUp(this);
            ZoomHelper.ZoomInStartedCallback += OnObjectZoomIn;
            ZoomHelper.ZoomOutFinishedCallback += OnObjectZoomOut;
            UiController.OnShowedPurchasePopup += OnOnShowedPurchasePopup;
        }

        /// <summary>
        /// Ends any drag in progress when a purchase popup appears, by clearing the touch and
        /// running the normal drag-end path.
        /// </summary>
        private void OnOnShowedPurchasePopup()
        {
            if (mTouch != null)
            {
                //release drag
                mTouch = null;
                OnDragEnd();
            }
        }

        private void OnDestroy()
        {
            ZoomHelper.ZoomInStartedCallback -= OnObjectZoomIn;
            ZoomHelper.ZoomOutFinishedCallback -= OnObjectZoomOut;
            UiController.OnShowedPurchasePopup -= OnOnShowedPurchasePopup;
        }

        /// <summary>
        /// The portrait sprite name comes from the object name, so CHA_Bob gives
        /// GUI_CharPortraits_Bob. The object is reparented under the helper, its physics are turned
        /// off and it is placed at (offScreen, 0, 0). Slots are filled last because InitSlot reads
        /// _movableObject.
        /// </summary>
        public void Init(MovableObject movableObject, GameObject helper, float offScreen, CharacterPanelPopup characterPanelPopup)
        {
            _characterPanelPopup = characterPanelPopup;
            _character.GetComponent<UISprite>().SetSprite(movableObject.name.Replace("CHA_", "GUI_CharPortraits_"));

            movableObject.transform.parent = helper.transform;
            movableObject.EnablePhysics(false);

            _offScreenPositionX = offScreen;
            movableObject.transform.position = new Vector3(offScreen, 0, 0);
            _movableObject = movableObject;

            _isLocked = gameObject.name.Contains("CharacterPanelLockedIcon");

            InitSlots();
        }


        /// <summary>
        /// Hides the slot preview when the character has no slot child with that name or nothing is
        /// attached to that slot; otherwise the preview shows the attached object.
        /// </summary>
        private void InitSlot(CharacterSlotView slotView, string slotPath)
        {
            var slot = _movableObject.GetIOControllerChildrens<SlotDropDetector>().FirstOrDefault(s => s.name == slotPath);

            if (slot == null)
            {
                NGUITools.SetActive(slotView.gameObject, false);
                return;
            }

            var charSlotDropDetector = slot.GetComponent<SlotDropDetector>();

            if (charSlotDropDetector == null || charSlotDropDetector.AttachedMovableObject == null)
            {
                NGUITools.SetActive(slotView.gameObject, false);
                return;
            }

            slotView.Init(charSlotDropDetector.AttachedMovableObject);
        }

        /// <summary>
        /// Follows the panel's open state unless the character has been sent to the game.
        /// </summary>
        public void OnPanelOpened(bool opened)
        {
            if (!_iconMovedToGame) NGUITools.SetActive(gameObject, opened);
        }

        public void Purchase()
        {
            UiFsm.SendEvent<string>("OnLaunchPurchaseCharacter", MovableObject.name);
        }

        public override void StartDragging()
        {
            // Only a single input source may start a drag; a locked icon never drags and opens the
            // purchase flow instead.
            if (UICamera.CountInputSources() != 1) return;

            if (_isLocked)
            {
                UiFsm.SendEvent<string>("OnLaunchPurchaseCharacter", MovableObject.name);
                return;
            }

            base.StartDragging();
        }

        public MovableObject MovableObject { get { return _movableObject; } }
        private void OnObjectZoomIn(MovableObject movableObject)
        {
            // Zooming into an object disables icon dragging until the zoom-out finishes.
            interactable = false;
        }

        private void OnObjectZoomOut(MovableObject movableObject)
        {
            interactable = true;
        }

        protected override void OnDragDropStart()
        {
            base.OnDragDropStart();
            Sound.CharSelect.Play();
        }

        protected override void OnDragDropRelease(GameObject surface)
        {
            if (_iconMovedToGame)
                return;
            base.OnDragDropRelease(surface);
        }

        protected override void OnDragDropMove(Vector2 delta)
        {
            base.OnDragDropMove(delta);

            if (_iconMovedToGame)
                return;

            // The handoff happens when the pointer is over the object named Main Camera and the UI
            // state machine is in Playing.
            if (UICamera.hoveredObject.name == "Main Camera" && UiFsm.currentStateName == "Playing")
            {
                NGUITools.SetActive(_character, false);
                GestureController.TransmitMovableObjectFromNGUI(_movableObject);
                _movableObject.OnDragFinishedCallback += OnMovableObjectDragFinsihed;
                _iconMovedToGame = true;

                // Reports OUT_OF_STOCK (push is false) for the selected character and each item it
                // holds.
                Stats.CharPanel(GestureController.GetManipulator().MovableObjectSelected as CharacterMovableObject, false);

                // Recording the current scene keeps the character out of this scene's panel,
                // because Show lists only characters whose recorded scene differs.
                ObjectIndexer.PanelState.Characters[_movableObject.name] = SceneController.CurrentScene;
                ObjectIndexer.PanelState.OnCharacterSceneChanged(_movableObject.name);

                if (OnIconMovedCallback != null)
                    OnIconMovedCallback(this);

                // The icon destroys itself after notifying the popup; the character object keeps
                // its subscription for the drop handler below.
                NGUITools.Destroy(gameObject);
            }
        }

        private void InitSlots()
        {
            if (_characterSlotLeftHand != null)
                InitSlot(_characterSlotLeftHand, "LeftHand");

            if (_characterSlotRightHand != null)
                InitSlot(_characterSlotRightHand, "RightHand");

            if (_characterSlotHead != null)
                InitSlot(_characterSlotHead, "Head");
        }

        /// <summary>
        /// Runs once per handoff because it unsubscribes itself. A drop out of the scene gives the
        /// selected object back to the popup, which builds a new icon, and parks this object off
        /// screen again. Any other drop leaves the object in the game. In both cases this icon lets
        /// go of its object.
        /// </summary>
        protected void OnMovableObjectDragFinsihed(MovableObject movableObject, DropInfo dropInfo)
        {
            _movableObject.OnDragFinishedCallback -= OnMovableObjectDragFinsihed;

            if (dropInfo.Type == DropTargetType.OutOfScene)
            {
                _characterPanelPopup.TryToTransmitMovableObjectFromGame(GestureController.GetManipulator().MovableObjectSelected);
                _iconMovedToGame = false;
                _movableObject.transform.position = new Vector3(_offScreenPositionX, 0, 0);

                Sound.CharPushToPanel.Play();
            }

            _movableObject = null;
        }
    }
}
