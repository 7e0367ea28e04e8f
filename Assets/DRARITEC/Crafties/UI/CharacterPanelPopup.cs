/*
 * Lists, in a scrollable NGUI grid, the characters whose recorded location is not the current
 * scene, one CharacterPanelIcon each. It swaps icons for fresh ones when a purchase or promo
 * activation succeeds. Show rebuilds the icons from ObjectIndexer.PanelState, seeds that state
 * from CharsInfo the first time, and reuses a static icon order saved per scene.
 * TryToTransmitMovableObjectFromGame takes a character back from the game and marks it LOC_Panel.
 * Every change to the grid rewrites the saved order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FSM;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.InApp;
using UnityDI;
using UnityEngine;

namespace DRARITEC.Crafties.UI
{
    public class CharacterPanelPopup : Popup
    {
        [SerializeField]
        private UIScrollView _scrollView;
        [SerializeField]
        private GameObject _characterIconPrefab;
        [SerializeField]
        private GameObject _characterLockedIconPrefab;
        [SerializeField]
        private GameObject _unlockCharFX;

        private CharacterPanelTweener _tweener;
        private UIGrid _grid;

        /// <summary>
        /// Each new icon parks its character 1000 units further left: the first at -6000, the next
        /// at -7000, so parked objects stay apart.
        /// </summary>
        private float _currentOffset = -5000;
        /// <summary>
        /// Cleared while UnlockCharacter runs, so Close cannot collapse the panel during an unlock.
        /// </summary>
        private bool _canClosePanel = true;
        /// <summary>
        /// Shared parent for all parked character objects.
        /// </summary>
        private GameObject _helper;

        [Dependency]
        public SceneController SceneController { private get; set; }

        [Dependency]
        public ObjectIndexer ObjectIndexer { private get; set; }

        [Dependency]
        public InAppPurchaseManager InAppManager { private get; set; }

        [Dependency] 
        public PromoContentProvider PromoContentProvider {private get;set; }

        /// <summary>
        /// Awake subscribes both success events to the two OnPurchaseSuccess overloads; OnDestroy
        /// removes them.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
		    _tweener = GetComponent<CharacterPanelTweener>();
		    _grid = _scrollView.GetComponentInChildren<UIGrid>();
		    _helper = new GameObject("CharacterPanelPopup_Helper");
		    InAppManager.OnPurchaseSuccess += OnPurchaseSuccess;

            PromoContentProvider.OnActivationSuccess += OnPurchaseSuccess;
		}

        /// <summary>
        /// Static, so the saved order and its scene outlive this popup; Show reuses the order only
        /// while the scene still matches.
        /// </summary>
        private static List<string> TempOrder = null;
        private static string TempOrderScene;
        public override void Show()
        {
            base.Show();

            var oldSorting = _grid.sorting; 
            _grid.sorting = UIGrid.Sorting.None;


            // An empty panel state means this is the first show: every character is seeded with
            // its original scene, and the order falls back to the state's keys.
            var isFirstShow = ObjectIndexer.PanelState.Characters.Count == 0;

            IEnumerable<string> charNames = null;
            if (isFirstShow)
            {
                foreach (var charInfo in ObjectIndexer.CharsInfo)
                {
                    ObjectIndexer.PanelState.Characters.Add(charInfo.Name, charInfo.OriginalScene);
                }
            }
            else
            {
                if (TempOrder != null && TempOrderScene == SceneController.CurrentScene)
                charNames = TempOrder;   
            }

            charNames = charNames ?? ObjectIndexer.PanelState.Characters.Keys;
            foreach(var charName in charNames)
            {
                // Characters recorded in the current scene get no icon.
                if (ObjectIndexer.PanelState.Characters[charName] != SceneController.CurrentScene)
                {
                    // First throws if no indexed character has this name.
                    var movableObject = ObjectIndexer.AllCharacters.First(mo => mo.name == charName);
                    AddObject(movableObject, Vector3.zero);
                }
            }

			SaveTempOrder ();

            _grid.Reposition();
            _scrollView.ResetPosition();
            _grid.sorting = oldSorting;
        }

        public void Close()
        {
            // Only an open panel is closed, and not while an unlock is running.
            if (_canClosePanel && _tweener.PanelState == PanelTweenState.Open)
                _tweener.ToggleState();
        }

        /// <summary>
        /// Returns false and does nothing for objects without character info. Otherwise it adds an
        /// icon at the last touch point, marks the character LOC_Panel and saves the new order.
        /// </summary>
        public bool TryToTransmitMovableObjectFromGame(MovableObject movableObject)
        {
            var charInfo = ObjectIndexer.GetCharacterInfo(movableObject.name);
            if (charInfo != null)
            {
                AddObject(movableObject, UICamera.currentCamera.ScreenToWorldPoint(UICamera.lastTouchPosition));
				ObjectIndexer.PanelState.Characters[movableObject.name] = "LOC_Panel";
				ObjectIndexer.PanelState.OnCharacterSceneChanged(movableObject.name);
				SaveTempOrder();
                _grid.Reposition();
                return true;
            }

            return false;
        }

        private void AddObject(MovableObject movableObject, Vector3 pos)
        {
            // Purchased characters get the normal icon prefab; the rest get the locked one.
            var go = NGUITools.AddChild(_grid.gameObject,
                                        InAppManager.IsPurchased(movableObject.name)
                                            ? _characterIconPrefab
                                            : _characterLockedIconPrefab); 

            go.transform.position = pos;

            _currentOffset -= 1000;

            var panelIcon = go.GetComponent<CharacterPanelIcon>();
            panelIcon.Init(movableObject, _helper, _currentOffset, this);
            panelIcon.OnIconMovedCallback += OnIconMoved;
        }

        private void OnIconMoved(CharacterPanelIcon movedIcon)
        {
			SaveTempOrder();
            _grid.Reposition();
            _scrollView.RestrictWithinBounds(false);
        }

		private void SaveTempOrder() { 
			TempOrder = new List<string>();
			foreach (var item in _grid.GetChildList()) {
				TempOrder.Add(item.GetComponent<CharacterPanelIcon>().MovableObject.name);
			}
			TempOrderScene = SceneController.CurrentScene;
		}

		private void OnPurchaseSuccess(string[] objects, bool withEffect) {
			StartCoroutine (UnlockCharacter (objects, withEffect));
		}

        private void OnPurchaseSuccess(string[] objects)
        {
            StartCoroutine(UnlockCharacter(objects, true));
        }

		/// <summary>
		/// The icon array is taken before any swap, so new icons are not revisited. Each icon
		/// matching a purchased name is replaced by a fresh one at the same spot, with the prefab
		/// chosen again by purchase status. With the effect on, the FX is attached and each swap
		/// waits 0.2 s. A null array just re-enables closing.
		/// </summary>
		public IEnumerator UnlockCharacter(string[] purchaseObjects, bool withEffect) { 
			_canClosePanel = false;
			if (purchaseObjects != null) 
			{
				var childs = _grid.GetComponentsInChildren<CharacterPanelIcon>();
				foreach (var purchaseObject in purchaseObjects) { 
					foreach (var child in childs) { 
						if (child.MovableObject.name.Equals(purchaseObject)) { 
							if (withEffect) NGUITools.AddChild(child.gameObject, _unlockCharFX);

		                    if (withEffect)
                                yield return new WaitForSeconds(0.2f);

                            // The replacement also parks the character one offset further left.
                            AddObject(child.MovableObject, child.transform.position);
                            Destroy(child.gameObject);
						}
					}
				}
			}
            _canClosePanel = true;
		}

		public void OnDestroy() {
			InAppManager.OnPurchaseSuccess -= OnPurchaseSuccess;
            PromoContentProvider.OnActivationSuccess -= OnPurchaseSuccess;
		}
    }
}
