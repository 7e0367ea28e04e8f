using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace DRARITEC.Market
{
	/// <summary>
	/// Description of the in-app market for this language, read from the market's root folder
	/// (UrlBuilder.CreateMarketRootFolderURL). Until it is read, Inited stays false and the market
	/// cannot open.
	/// </summary>
	public class Manifest : MonoBehaviour
	{
		public bool Inited { get; private set; }

		/// <summary>
		/// Address of the market page.
		/// </summary>
		public string MarketURL { get; private set; }

		public IEnumerator Init()
		{
			var root = UrlBuilder.CreateMarketRootFolderURL();
			var www = new WWW(root + "/manifest.json");
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("[Market] manifest not loaded: " + www.error);
				yield break;
			}

			// The manifest names the market page relative to the root folder.
			MarketURL = root + "/" + JsonConvert.DeserializeObject<ManifestData>(www.text).page;
			Inited = true;
		}

		private class ManifestData
		{
			public string page;
		}
	}
}
