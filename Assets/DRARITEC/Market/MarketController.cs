/*
 * Opens a store page in a web view, but only after a parental check. ShowMarket just raises
 * NeedParentalControl. A listener must then call OnParentalControlPassed, which passes the
 * manifest's MarketURL to UniWebViewController once the manifest reports Inited.
 */
using UnityEngine;
using System;
using UnityDI.SceneObjectBinding;

namespace DRARITEC.Market
{
	public class MarketController : SceneObject
	{
		Manifest _manifest;
		UniWebViewController _uniWebViewController;

		public event Action NeedParentalControl;

		public MarketController ()
		{
		}

		public void OnParentalControlPassed()
		{
			Debug.LogError ("[Market] parental control passed");
			TryToOpenMarket ();
		}

		public bool IsReadyToShowMarket
		{
			// _manifest is only created in Awake, so reading this property before Awake
			// dereferences null.
			get { return _manifest.Inited; }
		}

		public void ShowMarket()
		{
			ShowParentControl ();
		}

		void TryToOpenMarket()
		{
			if (!IsReadyToShowMarket)
			{
				Debug.LogError ("[Market] is not ready");
				return;
			}

			_uniWebViewController.Show (_manifest.MarketURL);
		}

		void ShowParentControl()
		{
			Debug.LogError ("[Market] showing parental control");
			// With no subscriber nothing happens. The market can only open through
			// OnParentalControlPassed.
			if (NeedParentalControl != null) NeedParentalControl ();
		}

		public override void Awake ()
		{
			// Keeps this object across scene loads, so the manifest and web view controller added
			// below stay alive with it.
			DontDestroyOnLoad (gameObject);

			_manifest = gameObject.AddComponent<Manifest> ();
			_uniWebViewController = gameObject.AddComponent<UniWebViewController> ();

			// Manifest loads in the background; until it reports Inited, a passed parental
			// control (the gate ShowMarket raises) only logs and shows nothing.
			StartCoroutine(_manifest.Init());

			base.Awake ();
		}
	}
}
