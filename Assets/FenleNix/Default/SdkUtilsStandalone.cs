/*
 * Network helpers that judge reachability with a blocking HEAD request.
 */
using System.Net;
using UnityEngine;

namespace FenleNix.Default {
    public static class SdkUtilsStandalone {
        public static bool IsNetworkAvailable()
        {
            // Availability means a fixed well-known host answers a HEAD request with 200 within
            // the timeout.
            return IsHostReachable("http://google.com");
        }

        public static bool IsHostReachable(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
			// The timeout is 10,000 ms, so a slow network blocks the caller up to 10 seconds.
			request.Timeout = 10000;
            request.Method = "HEAD";
            try {
                using (var response = (HttpWebResponse)request.GetResponse()) {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException) {
                // Only WebException becomes false; a malformed URL throws from WebRequest.Create
                // before the try.
                return false;
            }
        }
        
        public static void OpenFacebookPage(string pageId)
        {
            Application.OpenURL("https://www.facebook.com/" + pageId);
        }
    }
}
