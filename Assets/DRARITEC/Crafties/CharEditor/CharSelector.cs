/*
 * Runs a character-selection carousel built from the children of a grid. On Awake it destroys grid
 * children whose names match no entry in ObjectIndexer.CharsInfo, then subscribes to
 * purchase-success and promo-activation events. OnDestroy removes those subscriptions. Start marks
 * each child opened or locked by purchase state and orders the grid and centering by CharsInfo
 * order. It then slides the panel in from an offset. Purchase and activation events run
 * UnlockCharacter, which opens the matching children and centers on the last one.
 */
using UnityEngine;
using System.Collections.Generic;
using DRARITEC.Crafties.State;
using DRARITEC.Crafties.UI;
using System.Collections;
using UnityDI;
using UnityDI.SceneObjectBinding;
using NodeCanvas.StateMachines;
using System.Linq;
using DRARITEC.Crafties.InApp;

namespace DRARITEC.Crafties.CharEditor
{
    class CharSelector : SceneObject
    {
        #region SerializedUnityEditor

        [SerializeField]
        private UIGrid _grid;
        [SerializeField]
        private UICenterOnChild _centerOnChild;
        [SerializeField]
        private UIWrapContent _wrapContent;
        [SerializeField]
        private GameObject _unlockCharFX;
        [SerializeField]
        private GameObject _closeButton;
        
        [Space(10)]
        [SerializeField]
        private GameObject _panel;
        [SerializeField]
        private Vector3 _from;
        [SerializeField]
        private float _duration;

        #endregion
        [Dependency]
        public ObjectIndexer ObjectIndexer { private get; set; }

        [Dependency]
        public InAppPurchaseManager InAppManager { private get; set; }

        [Dependency]
        public PromoContentProvider PromoContentProvider { private get; set; }

        [Dependency("UiFsm")]
        public FSMOwner UiFsm { protected get; set; }

        #region Unity API

        public override void Awake()
        {
            base.Awake();

            foreach (Transform sel in _grid.transform)
            {
                // All is true when no CharsInfo name equals the child's name, so an empty
                // CharsInfo removes every child.
                if (ObjectIndexer.CharsInfo.All(cha => cha.Name != sel.name))
                {
                    // Destroy only takes effect at the end of the frame, so the child is also
                    // deactivated to hide it at once.
                    NGUITools.SetActive(sel.gameObject, false);
                    Destroy(sel.gameObject);
                }
            }
            InAppManager.OnPurchaseSuccess += OnPurchaseSuccess;
            PromoContentProvider.OnActivationSuccess += OnPurchaseSuccess;
        }

        private void OnPurchaseSuccess(string[] objects)
        {
            StartCoroutine(UnlockCharacter(objects, true));
        }

        /// <summary>
        /// The two-argument overload lets the event source decide whether the unlock effect plays.
        /// </summary>
        private void OnPurchaseSuccess(string[] objects, bool withEffect)
        {
            StartCoroutine(UnlockCharacter(objects, withEffect));
        }

        public void Start()
        {
            _closeButton.SetActive(false);
            SetActiveChar();
            _grid.onCustomSort = SortBySceneController;
            _grid.Reposition();
            _centerOnChild.Recenter();
            _centerOnChild.onCustomSort = SortBySceneController;
            _centerOnChild.CustomSort();
            _wrapContent.SortBasedOnScrollMovement();
            // Wrap content stays off while the panel slides in and is turned back on in the
            // tween's finish callback.
            _wrapContent.enabled = false;

            var localPosition = _panel.transform.localPosition;
            // A zero-duration tween snaps the panel to its original position plus _from, and the
            // next tween moves it back to where it started.
            TweenPosition.Begin(_panel, 0f, new Vector3(localPosition.x + _from.x, localPosition.y + _from.y,
                                                            localPosition.z + _from.z));
            TweenPosition.Begin(_panel, _duration, localPosition).AddOnFinished(
                () =>
                {
                    _wrapContent.enabled = true;
                });
        }

        public int SortBySceneController(Object a, Object b)
        {
            // The name list is rebuilt on every comparison.
            var charInfo = ObjectIndexer.CharsInfo.Select(info => info.Name).ToList();
            // Children are ordered by their index in CharsInfo, and an unknown name gets -1 and
            // sorts first. For example, with names [A, B, C], comparing C (2) to A (0) returns 1,
            // so A comes before C.
            return charInfo.IndexOf(a.name).CompareTo(charInfo.IndexOf(b.name));
        }

        public IEnumerator UnlockCharacter(string[] purchaseObjects, bool withEffect)
        {
            List<Transform> temp = new List<Transform>();
            // The outer loop follows purchaseObjects order, so temp keeps that order and its last
            // entry is the last purchased id found. A repeated id adds the same child twice.
            foreach (var purchasedObjectId in purchaseObjects)
            {
                foreach (Transform child in _grid.transform)
                {
                    if (child.name == purchasedObjectId)
                        temp.Add(child);
                }
            }
            foreach (var t in temp)
            {
                if (withEffect)
                {
                    var activeEffect = Instantiate(_unlockCharFX, t.transform.position, t.transform.rotation) as GameObject;
                    // Effects play one after another, so unlocking n characters with effect takes
                    // about 4n seconds.
                    yield return new WaitForSeconds(4.0f);
                    Destroy(activeEffect);
                } 
                t.FindChild("Locked").gameObject.SetActive(false);
                t.FindChild("Opened").gameObject.SetActive(true);
                t.GetComponent<FSMClickSenderString>().SetEventName("OnCharSelected");
            }           
            // Indexing at Count - 1 needs at least one matched child; with none, the index is -1
            // and throws ArgumentOutOfRangeException.
            _centerOnChild.CenterOn(temp[temp.Count - 1]);
        }

        private void SetActiveChar()
        {
            foreach (Transform child in _grid.transform)
            {
                var isPurchase = InAppManager.IsPurchased(child.name);
                child.FindChild("Opened").gameObject.SetActive(isPurchase);
                child.FindChild("Locked").gameObject.SetActive(!isPurchase);
                // Clicking a purchased character sends OnCharSelected, and any other character
                // sends OnCharPurchased.
                child.GetComponent<FSMClickSenderString>().SetEventName(isPurchase ? "OnCharSelected" : "OnCharPurchased");
            }     
        }

        public void OnDestroy()
        {
            // Both handlers are removed by method group, matching the overloads that Awake
            // attached.
            InAppManager.OnPurchaseSuccess -= OnPurchaseSuccess;
            PromoContentProvider.OnActivationSuccess -= OnPurchaseSuccess;
        }
        #endregion       
    }
}
