/*
 * Static entry point for editor runs. SetAppId stores the app id and base URL in Config. Each
 * getter creates its manager on first call and then reuses it: real content from
 * ContentManagerEditor, and stubs for purchases and push. Creation is not locked.
 */
using FenleNix.IAP;
using FenleNix.RemoteContent;
using FenleNix.Push;
using FenleNix.Default.IAP;
using FenleNix.Default.RemoteContent;

namespace FenleNix.Default {
	// ReSharper disable once ClassNeverInstantiated.Global
	// Instantiated via reflection
	public class SdkEditor {
		private static IContentManager _contentManager;
		private static IInAppPurchaseManager _inAppManager;
		private static IPushManager _pushManager;
		public static float Timeout { get; set; }

		public static void SetAppId(string appId, string url) {
			Log.D("SdkEditor initialized");
			Config.AppId = appId;
			Config.MainUrl = url;
		}

		public static IContentManager GetContentManager() {
			// The first call builds the manager, which reads the saved content list from disk.
			return _contentManager ?? (_contentManager = new ContentManagerEditor());
		}

		public static IInAppPurchaseManager GetInAppPurchaseManager() {
			return _inAppManager ?? (_inAppManager = new InAppPurchaseManagerStub());
		}

		public static IPushManager GetPushManager() {
			return _pushManager ?? (_pushManager = new PushManagerStub());
		}
	}
}
