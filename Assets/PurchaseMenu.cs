/*
 * Draws a modal "Buy/Cancel" confirmation window for one product. CreatePurchaseMenu attaches it
 * to a hidden GameObject and hands it the product and listener. The first OnGUI lays out the
 * rectangles; a click reports the choice to the listener and destroys the object.
 */
using UnityEngine;

using FenleNix;
using FenleNix.Default;
using FenleNix.IAP;

class PurchaseMenu : MonoBehaviour
{
	/// <summary>
	/// The id under which GUI.ModalWindow tracks this window.
	/// </summary>
	const int WindowId = 142284;
	
	const string WindowTitle = "Confirm Test In-App Purchase";

	IProduct _product;
	
	FenleNix.Default.IAP.IPurchaseMenuListener _listener;
	
	/// <summary>
	/// Stops drawing once a button is handled, because Destroy takes effect only at the end of the
	/// frame.
	/// </summary>
	bool _closed = false;
	
	bool _inited = false;
	
	Rect _windowRect;

	Rect _titleRect;
	
	Rect _labelRect;

	Rect _buyRect;

	Rect _cancelRect;


	public void Start()
	{
		Log.D ("Purchase menu started");
	}
	
	public void OnGUI()
	{
		if (!_inited) 
		{
			SetupRectAndStyle ();
			_inited = true;
		}

		if (!_closed) 
		{
			GUI.ModalWindow (WindowId, _windowRect, DoWindow, "", GuiHelper.WindowStyle);
		}
	}
	
	public static void CreatePurchaseMenu(IProduct product, FenleNix.Default.IAP.IPurchaseMenuListener listener)
	{
		var obj = new GameObject("FenleNix.PurchaseMenu");
		// Keeps the object out of the hierarchy view and out of saved scenes.
		obj.hideFlags = HideFlags.HideAndDontSave;
		var menu = obj.AddComponent<PurchaseMenu>();
		// Runs right after AddComponent, so the product and listener are set before the first
		// OnGUI.
		menu.Init(product, listener);
	}

	void Init(IProduct product, FenleNix.Default.IAP.IPurchaseMenuListener listener)
	{
		_product = product;
		_listener = listener;
	}
	
	void SetupRectAndStyle()
	{
		// A 320x200 window centred on the screen; on 1920x1080 its corner lands at (800, 440). The
		// layout is computed once, so a later resize does not move it.
		_windowRect = new Rect
		{
			width = 320,
			height = 200,
			center = new Vector2(Screen.width / 2.0f, Screen.height / 2.0f),
		};

		_titleRect = new Rect 
		{
			width = _windowRect.width,
			height = _windowRect.height,
		};

		_labelRect = new Rect 
		{
			width = _windowRect.width * 0.9f,
			height = _windowRect.height * 0.9f,
			center = new Vector2(_windowRect.width / 2, _windowRect.height / 2),
		};

		// Button rectangles use window-local coordinates: Cancel is 156x48 at (2, 150), and Buy
		// has the same size at (162, 150).
		_cancelRect = new Rect
		{
			width = _windowRect.width / 2 - 4,
			height = _windowRect.height / 4 - 2,
			x = 2,
			y = _windowRect.height * 3 / 4,
		};

		_buyRect = new Rect 
		{
			width = _windowRect.width / 2 - 4,
			height = _windowRect.height / 4 - 2,
			x = _windowRect.width / 2 + 2,
			y = _windowRect.height * 3 / 4,
		};
	}

	void DoWindow(int windowId)
	{
		GUI.Label(_titleRect, WindowTitle, GuiHelper.TitleStyle);

		string text = string.Format ("Do you want to buy one {0} for {1}?", _product.Title, 
				_product.LocalPrice);
		GUI.Label (_labelRect, text, GuiHelper.LabelStyle);

		if (GUI.Button(_cancelRect, "Cancel", GuiHelper.ButtonStyle))
		{
			_listener.PurchaseCancelled(_product);
			CloseWindow();
		}
		if (GUI.Button(_buyRect, "Buy", GuiHelper.ButtonStyle))
		{
			_listener.PurchaseSucceeded(_product);
			CloseWindow();
		}
	}
	
	void CloseWindow()
	{
		_closed = true;
		MonoBehaviour.Destroy(this.gameObject);
	}
}
