using System;
using FenleNix.IAP;
using FenleNix.Push;
using FenleNix.RemoteContent;
using UnityEngine;

namespace FenleNix
{
	/// <summary>
	/// The SDK's entry point. It picks the platform side through reflection by Application.platform
	/// (FenleNix.Android.SdkAndroid on Android, FenleNix.Default.SdkEditor elsewhere) and forwards
	/// every call to it.
	/// </summary>
	public static class Sdk
	{
		public static float Timeout
		{
			get { return (float)Implementation.GetProperty("Timeout").GetValue(null, null); }
			set { Implementation.GetProperty("Timeout").SetValue(null, value, null); }
		}

		/// <summary>
		/// Call at the start of the game, before the other members. Creates the MessageQueue that
		/// tasks and callbacks finish through.
		/// </summary>
		public static void SetAppId(string appId, string url)
		{
			MessageQueue.CreateMessageQueue();
			Call("SetAppId", appId, url);
		}

		/// <summary>
		/// Keeps the platform side's default server URL.
		/// </summary>
		public static void SetAppId(string appId)
		{
			SetAppId(appId, null);
		}

		public static IContentManager GetContentManager()
		{
			return (IContentManager)Call("GetContentManager");
		}

		public static IInAppPurchaseManager GetInAppPurchaseManager()
		{
			return (IInAppPurchaseManager)Call("GetInAppPurchaseManager");
		}

		public static IPushManager GetPushManager()
		{
			return (IPushManager)Call("GetPushManager");
		}

		private static Type Implementation
		{
			get
			{
				return Type.GetType(Application.platform == RuntimePlatform.Android
					? "FenleNix.Android.SdkAndroid"
					: "FenleNix.Default.SdkEditor");
			}
		}

		private static object Call(string method, params object[] args)
		{
			try
			{
				return Implementation.GetMethod(method).Invoke(null, args);
			}
			catch (System.Reflection.TargetInvocationException ex)
			{
				throw ex.InnerException;
			}
		}
	}
}
