using System.Collections;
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
			yield break;
		}
	}
}
