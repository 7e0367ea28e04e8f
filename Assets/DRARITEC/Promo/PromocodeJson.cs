/*
 * Plain classes that Json.NET maps to and from the promo API bodies by their snake_case field
 * names: one for each response the client reads, and one for the activation request.
 */
using System;

namespace DRARITEC.Promo {
    #region Authorization

    /// <summary>
    /// access_token for authorization
    /// use in verify and activate scenarios
    /// </summary>
    public class AuthorizationApp_200 {
        public bool status;
        public string token_type;
        public string access_token;
    }

    #region Verify



    public class Verify_200 {
        public Boolean status;
        public Boolean consumable;
        public Boolean activated;
    }

    #endregion

    #region Activate

    public class Activate {

        public string bundle_id;
        public string platform;
        public string promocode;

    }

        public class Activate_200 {

        public Boolean status;
        public string count;
        /// <summary>
        /// Each entry becomes one stored Reward whose id is its reward string.
        /// </summary>
        public ServerReward[] rewards;

    }

    public class Activate_404
    {
        public Boolean status;
    }

		#endregion
	#endregion

	[Serializable]
    public class ServerReward {
        public int id;
        public string title;
        public string reward;
    }
}
