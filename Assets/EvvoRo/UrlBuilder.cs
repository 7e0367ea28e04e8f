/*
 * Hands out the URL for each policy page: the remote pages come from fixed addresses normalized
 * through Uri, and the offline ones from LocalHtmlResourceProvider.
 */
using System;
using UnityEngine;

namespace EvvoRo {
    internal class UrlBuilder {
        /// <summary>
        /// Built with each UrlBuilder, so its streaming assets root is recomputed for every
        /// request.
        /// </summary>
        private readonly LocalHtmlResourceProvider _localHtmlResourceProvider = 
            new LocalHtmlResourceProvider();

        private readonly string _rootRedirectUrlPrivacy = "http://policies.example/privacy";
        private readonly string _rootRedirectUrlAgreement = "http://policies.example/agreement";

        public string CreatePrivacyPolicyUrl() {
            return new Uri(_rootRedirectUrlPrivacy).AbsoluteUri;
        }

        public string CreateUserAgreementUrl() {
            return new Uri(_rootRedirectUrlAgreement).AbsoluteUri;
        }

        public string CreateLocalPrivacyPolicyUrl() {
            return _localHtmlResourceProvider.GetPrivacyPolicyUrl();
        }

        public string CreateLocalUserAgreementUrl() {
            return _localHtmlResourceProvider.GetUserAgreementUrl();
        }
    }
}
