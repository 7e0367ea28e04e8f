/*
 * Builds market content folder URLs on a CDN. Each URL joins a fixed application id with a
 * language folder. The language defaults to the device's system language.
 */
using UnityEngine;

using System;

namespace DRARITEC.Market
{
	public class UrlBuilder
	{
		public static string Language
		{
			get
			{
				// Unknown falls back to English, so Language is always a SystemLanguage enum name.
				if (Application.systemLanguage == SystemLanguage.Unknown)
				{
					return SystemLanguage.English.ToString ();
				}

				return Application.systemLanguage.ToString ();
			}
		}

		public static string CreateFtpMarketRootFolderURL()
		{
			return CreateFtpMarketRootFolderURL(Language);
		}

		public static string CreateFtpMarketRootFolderURL(string language)
		{
			// The FTP form ends with "/" and the HTTP form does not. In both, Uri normalizes the
			// text and throws UriFormatException if the language makes it invalid.
			var str =
				"ftp://cdn-origin.market-cdn.example" +
				"/" + ApplicationIdentifier +
				"/MarketV3/" + language + "/";
			return new Uri(str).AbsoluteUri;
		}

		public static string CreateMarketRootFolderURL()
		{
			return CreateMarketRootFolderURL(Language);
		}

		public static string CreateMarketRootFolderURL(string language)
		{
			var str =
				"http://cdn.market-cdn.example" +
				"/" + ApplicationIdentifier +
				"/MarketV3/" + language;
			return new Uri(str).AbsoluteUri;
		}

		static string ApplicationIdentifier
		{
			get
			{
				return "com.example.market";
			}
		}
	}
}
