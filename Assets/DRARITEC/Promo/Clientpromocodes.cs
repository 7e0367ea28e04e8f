/*
 * Runs a promo code through a chain of HTTPS calls and reports the outcome as a ServerResponse.
 * TestPromocode checks the code's shape. Aut posts the app credentials, VerifyPromocode keeps the
 * returned token and asks the server about the code, and ActivatePromocode sends the activation.
 * ServerRequest then turns the granted rewards into Reward objects. Each of the first three steps
 * starts the next as the callback of the Request coroutine, which runs on the
 * DRARITECPromocodesMain instance and leaves the response body in the shared _requestJson field.
 * Granted rewards are raised through RewardAdd and kept in a RewardStore loaded from saved prefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace DRARITEC.Promo {
    public class Clientpromocodes
    {
        /// <summary>
        /// Outcome codes reach callers only through this event, since every step returns void.
        /// </summary>
        public event Action<ServerResponse> ResultRequest;

        /// <summary>
        /// Raised once per granted reward, before that reward is written to the store.
        /// </summary>
        public event Action<Reward> RewardAdd;

        private const string _urlAut = "/api/v1/auth/app";

        /// <summary>
        /// The promo code is appended right after promocode= without escaping, which works because
        /// IsPromocodeScheme limits it to ASCII letters and digits.
        /// </summary>
        private const string _urlVerify = "/api/v1/promocodes/verify?promocode=";

        private const string _urlActivate = "/api/v1/promocodes/activate";

        /// <summary>
        /// Built by VerifyPromocode from the auth response and reused as the Authorization header
        /// for both the verify and the activate calls.
        /// </summary>
        private string _headerToken;
        /// <summary>
        /// Set by TestPromocode only after the code passes IsPromocodeScheme; every later step
        /// reads it from here.
        /// </summary>
        private string _promoCod;

        /// <summary>
        /// Each callback deserializes the body of the response that just completed from this field.
        /// </summary>
        private string _requestJson;
        private readonly RewardStore _rewardStore;
        private readonly string _apiKey;
        private readonly string _secretKey;
        private readonly string _server;
        private readonly string _bundleName;

        /// <summary>
        /// Sent as the platform field of the activation body; the value does not depend on the
        /// device.
        /// </summary>
        private static string Platform
        {
            get
            {
                return "android";
            }
        }

        /// <summary>
        /// Loads saved rewards at construction and takes the bundle id for the activation body from
        /// Application.bundleIdentifier.
        /// </summary>
        public Clientpromocodes(string server, string apiKey, string secretKey)
        {
            _server = server;
            _apiKey = apiKey;
            _secretKey = secretKey;
            _rewardStore = RewardStore.CreateRewardStoreFromSave();
            _bundleName = Application.bundleIdentifier;
        }

        public void TestPromocode(string code)
        {
            
            // Returns without raising ResultRequest when an Invoke of a method named Request is
            // pending on the main instance.
            if (DRARITECPromocodesMain.Instance.IsInvoking("Request"))
            {
                Debug.Log("[promocodes]:invoke Requuest");
                return;
            };
            if  (IsPromocodeScheme(code))
            {
                Debug.Log("[Promocodes] cod is ascii");
                _promoCod = code;
                Aut(); 
            }  
            else
            {
                Debug.Log("[Promocodes] entered code is not a promo code scheme");
                OnComplete(ServerResponse.PromoNotValidScheme);
            }
        }

        public IEnumerable<Reward> GetRewards() {
            return _rewardStore.GetRewards();
        }

        private static bool IsPromocodeScheme(string value) {
            // A string whose UTF-8 byte count equals its char count holds only ASCII chars: "AB12"
            // gives 4 bytes for 4 chars and passes, while "ÄB" gives 3 bytes for 2 chars and is
            // rejected. An empty string passes both checks and is caught later by Aut.
            bool valid = Encoding.UTF8.GetByteCount(value) == value.Length;
            bool allLetter = value.All(char.IsLetterOrDigit);

            return valid && allLetter;
        }

        private void Aut() {

            // Empty codes get through IsPromocodeScheme, so they are rejected here before any
            // network call.
            if (_promoCod.Equals(string.Empty)) {
                OnComplete(ServerResponse.PromoEmpty);
                return;
            }

            // The header is Bearer plus the Base64 of apiKey:secretKey in UTF-8; for apiKey "k"
            // and secretKey "s" the bytes of "k:s" encode to "azpz", giving "Bearer azpz".
            var token = String.Format("Bearer {0}",Base64Encode(_apiKey + ':' + _secretKey));      
            DRARITECPromocodesMain.Instance.StartCoroutine(Request(_urlAut, "{}", token, "POST", VerifyPromocode));
        }

        private void OnComplete(ServerResponse responseCode)
        {
            if(ResultRequest != null)
                ResultRequest(responseCode);
        }

        private void VerifyPromocode()
        {

            // An empty auth body ends the chain here without raising ResultRequest.
            if (_requestJson.Equals(string.Empty))
            {
                return;
            }

            AuthorizationApp_200 requestObject = JsonConvert.DeserializeObject<AuthorizationApp_200>(_requestJson);

            // Joins token_type and access_token with one space, so a token_type of Bearer gives
            // "Bearer " followed by the access token.
            _headerToken = requestObject.token_type + ' ' + requestObject.access_token;

            DRARITECPromocodesMain.Instance.StartCoroutine(Request(_urlVerify+_promoCod, "{}", _headerToken, "GET", ActivatePromocode));
        }

        private bool Request404() {
            Activate_404 requestObject = JsonConvert.DeserializeObject<Activate_404>(_requestJson);

            Debug.Log("[Promocode] [Request404] " + requestObject.status);

            // Returns true when the 404 body has status false, which Request reports as
            // PromoNotFound; a true status falls through to PromoServerError.
            return !requestObject.status;
        }

        private void ActivatePromocode()
        {
            Verify_200 verifyObject = JsonConvert.DeserializeObject<Verify_200>(_requestJson);

            // Only a consumable code that is already activated is refused; a non-consumable code
            // goes on to activation even when activated is true.
            if (!verifyObject.status)
            {
                OnComplete(ServerResponse.PromoNotFound);
                return;
            }

            if (verifyObject.status && verifyObject.consumable && verifyObject.activated)
            {
                OnComplete(ServerResponse.PromoAlredyActivated);
                return;
            }

            Activate activateObject = new Activate
            {
                bundle_id = _bundleName,
                platform = Platform,
                promocode = _promoCod
            };

            string json = JsonConvert.SerializeObject(activateObject);

            // The closure captures consumable from the verify response, because ServerRequest only
            // sees the activate response body.
            DRARITECPromocodesMain.Instance.StartCoroutine(Request(_urlActivate, json, _headerToken, "PUT",() =>
            {
                ServerRequest(verifyObject.consumable);
               
            }));
        }

        private void ServerRequest(bool consumable)
        {
            Activate_200 requestObject = JsonConvert.DeserializeObject<Activate_200>(_requestJson);

            // A missing rewards array is reported as PromoNotFound, but an empty array returns
            // without raising ResultRequest.
            if (requestObject.rewards == null) {
                OnComplete(ServerResponse.PromoNotFound);
                return;
            }

            if (requestObject.rewards.Length <= 0)
                return;

            foreach (ServerReward sr in requestObject.rewards) {
                // status does not change inside the loop, so a false status reports PromoNotFound
                // on the first pass, before any reward is stored.
                if (!requestObject.status) {
                    OnComplete(ServerResponse.PromoNotFound);
                    return;
                }

                // The server's reward string, not its numeric id, becomes the Reward id.
                var reward = new Reward(sr.reward, consumable);

                if (RewardAdd != null) {
                    RewardAdd(reward);
                    }

                _rewardStore.RewardsAdd(reward);
            }

            OnComplete(ServerResponse.PromoSuccessfullyActivated);

        }

        private IEnumerator Request(string urlReq, string json, string token, string httpMethod, UnityAction action)
        {
            // With no network the request is never sent, and NoInternet is reported instead of
            // running the step's callback.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                OnComplete(ServerResponse.NoInternet);
                yield break;
            }

            var www = new UnityWebRequest("https://" + _server + urlReq, httpMethod);
            www.SetRequestHeader("Authorization", token);
            www.downloadHandler = new DownloadHandlerBuffer();

            // GET requests carry no body and no Content-Type; the other methods send json as raw
            // UTF-8.
            if (!httpMethod.Equals("GET"))
            {
                byte[] bodyRaw = new System.Text.UTF8Encoding().GetBytes(json);
                www.uploadHandler = new UploadHandlerRaw(bodyRaw);
                www.SetRequestHeader("Content-Type", "application/json");
            }

            yield return www.Send();

            // Each step overwrites this shared body buffer just before its callback, or the 404
            // check, reads it.
            _requestJson = www.downloadHandler.text;

            // The callback runs only on status 200; any other code ends the chain with
            // PromoNotFound or PromoServerError.
            if (www.responseCode != 200)
            {

                if (www.responseCode == 404 && Request404())
                {

                    OnComplete(ServerResponse.PromoNotFound);
                    Debug.Log("[promocode]: non promo  - ");
                    www.Dispose();
                    yield break;

                }

                OnComplete(ServerResponse.PromoServerError);
                Debug.LogError("[promocode]: error serrever  - " + www.responseCode);
                Debug.LogError("[promocode]: Please check Api Key and Secret Key");
                www.Dispose();



                yield break;
            }

            // Disposing first does not affect the callback, because the body was already copied to
            // _requestJson.
            www.Dispose();
            action();
        }

        private static string Base64Encode(string plainText)
        {
           var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
           return System.Convert.ToBase64String(plainTextBytes);
        }

    }
}
