/*
 * On Start, shifts an NGUI widget's anchor offsets by its own height or width toward the chosen
 * side. It then points its TweenPosition to move the widget that same distance the opposite way.
 * The widget size is cached first. The anchors are changed and applied next. The tween endpoints
 * are taken last, from the resulting local position.
 */
using UnityEngine;

namespace DRARITEC.UI
{
	[RequireComponent(typeof(TweenPosition), typeof(UIWidget))]
	public class AutoSetTweenPosition : MonoBehaviour 
	{
		[SerializeField] LocationState _locationState;

		UIWidget _uiWidget;
		TweenPosition _tweenPosition;

		int _widgetHeight;
		int _widgetWidth;

		public AutoSetTweenPosition () { }

		public void Start () 
		{
			_uiWidget = GetComponent<UIWidget>();
			_tweenPosition = GetComponent<TweenPosition>();

			// Captured before SetAnchors edits the offsets, so both methods use the original size.
			_widgetHeight = _uiWidget.height;
			_widgetWidth = _uiWidget.width;

			SetAnchors();
			SetTweenPosition();
		}
		
		void SetAnchors () 
		{		
			// This only logs; the offsets are still written below.
			if (!_uiWidget.isAnchored)
			{
				Debug.LogError(name + " not set anchor");
			}

			// The first update syncs the widget to its current anchors. The second one applies the
			// new offsets, so SetTweenPosition reads the shifted localPosition.
			_uiWidget.UpdateAnchors();

			switch (_locationState)
			{
				case LocationState.Up:
					_uiWidget.topAnchor.absolute = _widgetHeight;
					_uiWidget.bottomAnchor.absolute = 0;
					break;
				
				case LocationState.Down:
					_uiWidget.topAnchor.absolute = 0;
					_uiWidget.bottomAnchor.absolute = -_widgetHeight;
					break;
				
				case LocationState.Left:
					_uiWidget.leftAnchor.absolute = -_widgetWidth;
					_uiWidget.rightAnchor.absolute = 0;
					break;
				
				case LocationState.Right:
					_uiWidget.leftAnchor.absolute = 0;
					_uiWidget.rightAnchor.absolute = _widgetWidth;
					break;
			}
			
			_uiWidget.UpdateAnchors();
		}

		void SetTweenPosition()
		{
			// For example, with Up, a height of 100 and localPosition (0, 50), from is (0, 50) and
			// to is (0, -50).
			_tweenPosition.from = transform.localPosition;

			switch (_locationState)
			{	
				case LocationState.Up:
					_tweenPosition.to = transform.localPosition - new Vector3(0, _widgetHeight);
					break;
				case LocationState.Down:
					_tweenPosition.to = transform.localPosition + new Vector3(0, _widgetHeight);
					break;
				case LocationState.Left:
					_tweenPosition.to = transform.localPosition + new Vector3(_widgetWidth, 0);
					break;
				case LocationState.Right:
					_tweenPosition.to = transform.localPosition - new Vector3(_widgetWidth, 0);
					break;
			}
		}

		enum LocationState
		{
			Up,
			Down,
			Left,
			Right,
		}
	}
}
