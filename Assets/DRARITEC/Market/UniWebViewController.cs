using UnityEngine;

namespace DRARITEC.Market
{
	public class UniWebViewController : MonoBehaviour
	{
		UniWebView _webView;

		public UniWebViewController()
		{
		}

		public void Show(string url)
		{
			if (_webView == null)
			{
				InitWebView();
			}

			_webView.Load(url);
			_webView.Show();
		}

		void InitWebView()
		{
			// Uses an existing object named WebView if there is one, and adds a fresh UniWebView
			// to it either way. CloseWebView destroys that whole object.
			var go = GameObject.Find("WebView") ?? new GameObject("WebView");

			_webView = go.AddComponent<UniWebView>();
			_webView.insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
			_webView.toolBarShow = false;
			_webView.SetShowSpinnerWhenLoading(true);
			// Show always calls Show itself right after Load, so automatic showing is off.
			_webView.autoShowWhenLoadComplete = false;

			_webView.OnReceivedMessage += OnReceivedMessage;
			_webView.OnWebViewShouldClose += OnWebViewShouldClose;
		}

		void OnReceivedMessage( UniWebView webView, UniWebViewMessage message )
		{
			Debug.Log("[Market] Message: "+message.path);

			switch (message.path)
			{
				case "close":
					CloseWebView();
					break;
				default:
					OnClickOnLink(message.path);
					break;
			}
		}

		bool OnWebViewShouldClose(UniWebView webView)
		{
			CloseWebView();
			return true;
		}

		[ContextMenu("TestClickOnLinkInEditor")]
		void TestClickOnLinkInEditor()
		{
			OnClickOnLink(null);
		}

		void OnClickOnLink(string url)
		{
			OpenMarketURL(url);
		}

		void OpenMarketURL(string url)
		{
			string marketURL = createMarketURL(url);

			Debug.Log( "[Market] Open market url: " + marketURL );

			Application.OpenURL(marketURL);
		}

		void OnApplicationPause( bool pause )
		{
			if( _webView != null ) {
				if( pause )
				{
					_webView.Hide();
				}
				else
				{
					Debug.Log( "[Market] reopened" );
					// The URL is read before CloseWebView sets _webView to null. Show then builds
					// a new view for it.
					string url = _webView.url;
					CloseWebView();
					Show( url );
				}
			}
		}

		void OnDestroy()
		{
			CloseWebView();
		}

		string createMarketURL (string url)
		{
			return "market://details?id=" + url;
		}

		void CloseWebView()
		{
			if (_webView != null)
			{
				// The close message, OnWebViewShouldClose and OnDestroy can all reach this method.
				// The null check, plus setting _webView to null last, makes every call after the
				// first do nothing.
				_webView.OnWebViewShouldClose -= OnWebViewShouldClose;
				_webView.OnReceivedMessage -= OnReceivedMessage;
				_webView.Hide();
				DestroyImmediate(_webView.gameObject);
				_webView = null;
			}
		}
	}
}
