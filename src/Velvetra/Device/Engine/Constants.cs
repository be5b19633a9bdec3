/*
 * Builds service endpoint strings, each from one of three base addresses chosen by the numeric
 * value of Service_State, plus a few fixed values. Two patterns exist: some properties pass
 * EvritroConstants.VelvetraServicesVersion through string.Format and return a finished URI, while
 * the rest append a path that still holds a {0} marker for the version. Every property is
 * recomputed on each read, so changing Service_State at run time redirects all later lookups
 * except the fixed web socket address.
 */
namespace Velvetra.Device.Engine
{
    public static class Constants
	{
        public static bool IsBetaServices;
        /// <summary>
        /// Cast to int and used as the index into _paths, so it must be 0, 1 or 2; any other value
        /// makes the base-address properties throw IndexOutOfRangeException. Left unset it is the
        /// enum's zero value, which picks the first entry.
        /// </summary>
        public static ServicesState Service_State;
        /// <summary>
        /// Index 1 is read from an environment variable once, when the class is initialized; if the
        /// variable is unset the entry is null and a URI built from it is only the path, for
        /// example "/v{0}/Book/GetShelf".
        /// </summary>
        private static readonly string[] _paths = new string[]
        {
                "https://services.example",
                System.Environment.GetEnvironmentVariable("VELVETRA_LOCAL_SERVICES"),
                "http://betaservices.example"
        };

        public static string GUID = "YOUR_APP_GUID";
		public static string UriSavePulses
		{
			// Yields exactly the same string as URI_PULSE.
			get { return string.Format ("{0}/v{1}/DevicePulse/SavePulses", _paths [(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
		}

        public static string URI_AD_RETRIEVE
        {
            // Plain concatenation leaves the literal {0} in the result, which has to be replaced
            // with the services version before use, for example "/v{0}/smyowlads/GetAd" becomes
            // "/v2/smyowlads/GetAd" for version 2.
            get { return _paths[(int)Service_State] + "/v{0}/smyowlads/GetAd"; }
        }

        public static string URI_PRODUCT_USAGELOG
        {
            get { return _paths[(int)Service_State] + "/v{0}/product/SetUsageToProduct"; }
        }

        public static string URI_NOTIFICATION
        {
            get { return _paths[(int)Service_State] + "/v{0}/smynotification/notification"; }
        }

        public static string URI_ID_AUTHENTICATE
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlid/authenticate"; }
        }

        public static string URI_PAY_CREATE_ORDER
        {
            get { return _paths[(int)Service_State] + "/v{0}/smypay/createorder"; }
        }

        public static string URI_PAY_CONFIRM_ORDER
        {
            get { return _paths[(int)Service_State] + "/v{0}/smypay/confirmorder"; }
        }

        public static string URI_ID_AUTHENTICATE_BROKER
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlid/authenticatebroker"; }
        }

        public static string URI_ID_REAUTH
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlid/reauthenticate"; }
        }

        public static string URI_ID_CREATE_SIMPLE
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlid/createsimple"; }
        }

        public static string URI_ID_UPDATE_USERNAME
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlid/updateusername"; }
        }

        public static string URI_ID_RESET_PASSWORD
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlid/resetpassword"; }
        }

        public static string URI_SCORE_SUBMIT
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlscore/sendscore"; }
        }

        public static string URI_SCORE_RETRIEVE
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlscore/getranking"; }
        }

        public static string URI_BOOK_SHELF
        {
            get { return _paths[(int)Service_State] + "/v{0}/Book/GetShelf"; }
        }

        public static string URI_BOOK_BOOK
        {
            get { return _paths[(int)Service_State] + "/v{0}/Book/GetBook"; }
        }

        public static string URI_FACEBOOK_AUTHENTICATE
        {
            get { return _paths[(int)Service_State] + "/v{0}/smyowlid/authenticatefacebook"; }
        }

        public static string URI_CHAT_GETMESSAGES
        {
            // Formatted with the version here, so the result needs no further string.Format.
            get { return string.Format("{0}/v{1}/chat/getmessages", _paths[(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
        }

        public static string URI_CHAT_SENDMESSAGE
        {
            get { return string.Format("{0}/v{1}/chat/SendMessage", _paths[(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
        }

        public static string URI_CHAT_GETCHATGROUPSHISTORY
        {
            get { return string.Format("{0}/v{1}/chat/GetChatGroupsHistory", _paths[(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
        }

        public static string URI_CHAT_GETUSERSBYPRODUCT
        {
            get { return string.Format("{0}/v{1}/chat/GetUsersByProduct", _paths[(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
        }

        public static string URI_CHAT_WEBSOCKET
        {
            // A fixed address that ignores Service_State, so it does not follow a switch to
            // another base address.
            get { return @"wss://services.example/api/WebChat/ChatAuthenticate"; }
        }

        public static string URI_CHAT_GETCHATGROUP
        {
            get { return string.Format("{0}/v{1}/chat/GetChatGroup", _paths[(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
        }

        public static string URI_PULSE
        {
            get { return string.Format("{0}/v{1}/DevicePulse/SavePulses", _paths[(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
        }

        public static string URI_CHAT_GETSMYOWLIDSBYGROUP
        {
            get { return string.Format("{0}/v{1}/chat/GetVelvetraIdsByGroup", _paths[(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
        }

        public static string URI_PING
        {
            // With Service_State at 0 and a version of 2, this returns the first base address
            // followed by "/v2/home/P".
            get { return string.Format("{0}/v{1}/home/P", _paths[(int)Service_State], EvritroConstants.VelvetraServicesVersion); }
        }

        public static string URI_FEEDBACK_SEND
        {
            get { return _paths[(int)Service_State] + "/v{0}/VelvetraId/SubmitFeedback"; }
        }

        public static string URI_FRIEND_LIST
        {
            get { return _paths[(int)Service_State] + "/v{0}/EvritroFriends/List"; }
        }

        public static string URI_COMBININED_FRIEND_LIST
        {
            get { return _paths[(int)Service_State] + "/v{0}/EvritroFriends/CombinedList"; }
        }

        public static string URI_STATUS
        {
            get { return _paths[(int)Service_State] + "/v{0}/EvritroChallenge/GetStatus"; }
        }

        public static string URI_PRE_AUTH_TOKEN
        {
            get { return _paths[(int)Service_State] + "/v{0}/VelvetraId/GetPreAuthToken"; }
        }

        public static string URI_PRE_AUTH_TOKEN_STATUS
        {
            get { return _paths[(int)Service_State] + "/v{0}/VelvetraId/GetPreAuthStatus"; }
        }

        public static string FAKE_FRIENDS { get; set; }
        
        /// <summary>
        /// A fixed file name, not a URI, and independent of Service_State.
        /// </summary>
        public static string BackgroundNetworkFile
        {
            get { return "backgroundnetwork.buffer"; }
        }
    }
}
