/*
 * A UI widget that shows a hint next to a character on screen. Data must be set before Owner,
 * because Owner's setter writes through Data, which may substitute a permanently named character.
 * Show plays the appear tween and sound, then starts a timer that hides the widget after
 * Data.Lifetime seconds. When the data is satisfied, the widget hides with a scale-then-reverse
 * animation and sends a stats event. Each frame, Update projects the owner's hint target into UI
 * root coordinates, and hides the widget while there is no owner.
 */
using DRARITEC.Crafties.Animation;
using System.Collections;

using DRARITEC.Crafties.Audio;
using DRARITEC.Crafties.CharEditor;
using DRARITEC.Crafties.Manipulation.Controllers;
using DRARITEC.Crafties.Statistics;

using NodeCanvas.Framework;

using UnityDI;
using UnityDI.SceneObjectBinding;

using UnityEngine;

namespace DRARITEC.Crafties.UI
{
	public class Hint : SceneObject
	{
		private HintData _data;

		private UITweener _tweener;
		private UITweener _tweenerScale;
		private UIRoot _uiRoot;
		private string _id;

		[SerializeField]
		private UISprite _sprite;
		public GameObject SpriteHint;
		public GameObject ActionHint;

		[Dependency]
		public StatsCollector StatsCollector { private get; set; }

		public HintData Data
		{
			get
			{
				return _data;
			}

			set
			{
				// Moves the Satisfied handler from the old data to the new, so only the current
				// data can hide this widget.
				if (_data != null)
				{
					_data.Satisfied -= DataOnSatisfied;
				}
				_data = value;
				_data.Satisfied += DataOnSatisfied;
			}
		}

		private void DataOnSatisfied()
		{
			Hide(true);
			StatsCollector.SendHintDesireSatisfactionEvent(_data.Id);
		}

		public bool IsVisible { get; private set; }
		public bool DontDestroy { get; set; }

		public string Id
		{
			get
			{
				return _id;
			}

			set
			{
				// The sprite is named after the id, so an unchanged id skips the sprite update.
				if (value == _id)
				{
					return;
				}
				if (_sprite != null)
				{
					_sprite.spriteName = value;
				}

				_id = value;
			}
		}

		[SerializeField]
		private CharacterMovableObject _owner;
		private HandLessCharAnimationController _animationController;

		public CharacterMovableObject Owner
		{
			get
			{
				return _owner;
			}

			set
			{
				Data.Owner = value;
				// Reads the owner back from Data because HintData may replace value with the
				// character named in PermanentOwnerName.
				_owner = Data.Owner;
				if (_owner != null)
				{
					_animationController = _owner.GetComponent<HandLessCharAnimationController>();
				}
			}
		}

		public void Show()
		{
			// Nothing happens when the hint is already visible or the data refuses to be shown.
			// Without an owner, the hint is hidden instead.
			if (IsVisible || !Data.CanBeShown)
			{
				return;
			}

			if (Owner == null)
			{
				Hide();
				return;
			}

			IsVisible = true;

			// Awake disables the tweener, so the first Show must enable it.
			if (!_tweener.enabled)
			{
				_tweener.enabled = true;
			}
			_tweener.PlayForward();

			Sound.HintAppear.Play();

			// The timer of an earlier show that was hidden early must not hide this one.
			if (_waitAndHideCoroutine != null)
			{
				StopCoroutine(_waitAndHideCoroutine);
			}
			_waitAndHideCoroutine = WaitAndHide();
			StartCoroutine(_waitAndHideCoroutine);
		}

		public void Hide(bool applyBehavior = false)
		{
			if (applyBehavior)
			{
				_tweenerScale.PlayForward();
                // The main tween reverses only after the scale tween finishes. The scale tweener
                // is then reset and its scale restored to one, ready for the next show.
                _tweenerScale.AddOnFinished(() =>
                {
                    _tweener.PlayReverse();
                    _tweenerScale.enabled = false;
                    _tweenerScale.ResetToBeginning();
                    _tweenerScale.gameObject.transform.localScale = Vector3.one;
                });
			}
			else
			{
				_tweener.PlayReverse();
			}

			// The reverse tween runs even when the hint is already hidden; only the sound and the
			// flag are guarded.
			if (!IsVisible)
			{
				return;
			}

			Sound.HintDisappear.Play();

			IsVisible = false;
		}

		public void SetCurrentCharacterName()
		{
			StatsCollector.SendHintDesireSatisfactionEvent("Launch editor");
			Graph.SendGlobalEvent("OnLaunchEditorConcreteCharPressed", Owner.name);
		}

		private IEnumerator _waitAndHideCoroutine;

		private IEnumerator WaitAndHide()
		{
			// Waits Data.Lifetime seconds of scaled time, then hides normally without the
			// satisfaction animation.
			yield return new WaitForSeconds(Data.Lifetime);
			Hide();
		}

		public override void Awake()
		{
			base.Awake();

			_tweener = GetComponentInChildren<UITweener>();
			_tweener.enabled = false;

			_tweenerScale = GetComponentInChildren<TweenScale>();
			_tweenerScale.enabled = false;

			// The UIRoot supplies the manual width and height used to place the hint in Update.
			_uiRoot = FindObjectOfType<UIRoot>();
		}

		public void Update()
		{
			if (Owner != null)
			{
				var target = Owner.HintTarget;
				// Without a HintTarget, the hint aims at a point two units above the owner's
				// position.
				var offset = Camera.main.WorldToViewportPoint(target == null ? Owner.transform.position + Vector3.up * 2 : target.GetPosition(_animationController));
				// Maps viewport x (0..1) to UI units centred on zero. For example, with
				// manualWidth 1280 and x 0.75: 960 - 640 = 320. The m00 term of the root's matrix
				// then scales that into world space.
				var hintX = _uiRoot.manualWidth * offset.x - _uiRoot.manualWidth / 2f;
				var hintY = _uiRoot.manualHeight * offset.y - _uiRoot.manualHeight / 2f;
				transform.position = new Vector3(hintX, hintY) * _uiRoot.transform.localToWorldMatrix.m00;
			}
			else
			{
				Hide();
			}
		}
	}
}
