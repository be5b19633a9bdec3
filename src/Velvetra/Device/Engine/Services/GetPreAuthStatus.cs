namespace Velvetra.Device.Engine.Services
{
    using System.Collections.Generic;
    using System;
    using System.Text;

    using Velvetra.Device.Engine.Network;
    using Velvetra.Device.Engine.Services;
    using Velvetra.Device.Engine.Serialization;
    using Velvetra.Device.Engine.Location;

    /// <summary>
    /// Asks the service for the status of a pre-authorization token and reports the parsed reply to
    /// subscribers of OnGetPreAuthTokenStatus.
    /// </summary>
    public class GetPreAuthStatus
    {
        #region EventHandler
        /// <summary>
        /// Explicit accessors keep the backing delegate private, so only this class can raise the
        /// event.
        /// </summary>
        public event GetPreAuthTokenStatus OnGetPreAuthTokenStatus
        {
            add { _getPreAuthToken += value; }
            remove { _getPreAuthToken -= value; }
        }
        #endregion EventHandler

        #region Delegates
        public delegate void GetPreAuthTokenStatus(object sender, GetPreAuthTokenStatusArgs e);
        #endregion Delegates

        #region Fields
        private GetPreAuthTokenStatus _getPreAuthToken = null;
        #endregion Fields

        #region Methods

        /// <summary>
        /// Starts one POST request; the reply arrives later through the shared network manager's
        /// events, not as a return value.
        /// </summary>
        public void GetStatus(string preAuthToken)
        { 
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("productKey", EvritroConstants.ProductKey);
            parameters.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
            // The hardware ID identifies this device to the service, so the same device always
            // sends the same string.
            parameters.Add("deviceString", ManagerHelper.Hardware.ID);
            parameters.Add("clientVersion", EvritroConstants.ClientVersion);
            parameters.Add("preAuthToken", preAuthToken);

            // The handlers are attached before the request is sent so that a reply arriving
            // quickly is not missed.
            ManagerHelper.Network.OnGetStringCompleted +=
                new GetStringCompleted(Network_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError +=
               new GetStringError(Network_OnGetStringError);

            // The "{0}" placeholder in the URI template is replaced with the services version;
            // appending string.Empty turns the version into a string.
            string url = Constants.URI_PRE_AUTH_TOKEN_STATUS.Replace("{0}",
                EvritroConstants.VelvetraServicesVersion + string.Empty);
            ManagerHelper.Network.GetStringAsync(url, "POST", parameters);
        }
        #endregion Methods

        #region Component Events
        /// <summary>
        /// Errors for other URLs are skipped. On this request's network error both handlers are
        /// detached so they do not stay on the shared network manager, and subscribers get
        /// IdReturnCode -1 (not a success) with the error text as Message.
        /// </summary>
        private void Network_OnGetStringError(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("GetPreAuthStatus"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -=
                new GetStringCompleted(Network_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -=
                new GetStringError(Network_OnGetStringError);

            if (_getPreAuthToken != null)
                _getPreAuthToken(this, new GetPreAuthTokenStatusArgs { IdReturnCode = (IdReturnCode)(-1), Message = e.Value });
        }

        /// <summary>
        /// The network manager is shared, so this handler also sees replies to other requests.
        /// </summary>
        private void Network_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            // Replies whose URL does not contain "GetPreAuthStatus" belong to other callers and
            // are left untouched, and the handlers stay attached.
            if (!e.Url.Contains("GetPreAuthStatus"))
                return;

            // Handlers are detached only after the reply is known to be ours, so one reply is
            // handled once.
            ManagerHelper.Network.OnGetStringCompleted -=
                new GetStringCompleted(Network_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -=
                new GetStringError(Network_OnGetStringError);

            // With no subscribers the reply is not parsed at all, and nothing is saved to the
            // device.
            if (_getPreAuthToken == null)
                return;

            // Deserializes the string
            Dictionary<string, object> deserializedValue = (Dictionary<string, object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);

            // Creates and fills
            GetPreAuthTokenStatusArgs preAuthTokenStatusArgs = new GetPreAuthTokenStatusArgs();

            // Evaluates the return code and sends a message to the subscribers
            IdReturnCode idReturnCode = (IdReturnCode)Enum.Parse(typeof(IdReturnCode), deserializedValue["IdReturnCode"].ToString(), false);
            // Enum.Parse throws if the code is missing or is not a name or number of IdReturnCode.
            preAuthTokenStatusArgs.IdReturnCode = idReturnCode;

            // A null Message becomes an empty string, so subscribers never see null here.
            string message = deserializedValue["Message"] == null ? string.Empty : deserializedValue["Message"].ToString();
            preAuthTokenStatusArgs.Message = message;
            switch (idReturnCode)
            {
                // If success, register the information within the device
                case IdReturnCode.RC_SUCCESS:
                    // On success the whole raw JSON reply is encrypted and written to
                    // "auth.evritro" as UTF-8 bytes, replacing any earlier copy under that name.
                    ManagerHelper.File.SaveAsync("auth.evritro", Encoding.UTF8.GetBytes(ManagerHelper.Cryptography.EncryptString(e.Value)));
                    break;

                // Any other code is reported once, with its message only.
                default:

                    _getPreAuthToken(this, preAuthTokenStatusArgs);
                    return;
            }

            // Preatuh token
            string preAuthToken = deserializedValue["PreAuthToken"] == null ? string.Empty : deserializedValue["PreAuthToken"].ToString();
            preAuthTokenStatusArgs.PreAuthToken = preAuthToken;

            // Services version
            string services = deserializedValue["ServicesVersion"] == null ? string.Empty : deserializedValue["ServicesVersion"].ToString();
            preAuthTokenStatusArgs.ServicesVersion = services;

            // Ulr
            string url = deserializedValue["URL"] == null ? string.Empty : deserializedValue["URL"].ToString();
            preAuthTokenStatusArgs.URL = url;

            // VelvetraIdKey is optional in the reply; if it is absent or null the key is an empty
            // string.
            string velvetraIDKey = string.Empty;
            if (deserializedValue.ContainsKey("VelvetraIdKey"))
                velvetraIDKey = deserializedValue["VelvetraIdKey"] == null ? string.Empty : deserializedValue["VelvetraIdKey"].ToString();

            // Starts as an empty dictionary so that a missing or null VelvetraIdInfo still reaches
            // the parser.
            Dictionary<string, object> velvetraIdInfo = new Dictionary<string, object>();
            if (deserializedValue.ContainsKey("VelvetraIdInfo"))
            {
                if (deserializedValue["VelvetraIdInfo"] != null)
                    velvetraIdInfo = (Dictionary<string, object>)deserializedValue["VelvetraIdInfo"];
            }

            // A field missing from VelvetraIdInfo becomes an empty string, like a null one.
            preAuthTokenStatusArgs.VelvetraIdInfo = ParseVelvetraIdInfo(velvetraIDKey, velvetraIdInfo);

            _getPreAuthToken(this, preAuthTokenStatusArgs);
        }
        #endregion Component Environment

        #region PrivateMethods
        /// <summary>
        /// Builds account details from the VelvetraIdInfo object; a missing or null value becomes
        /// an empty string.
        /// </summary>
        private VelvetraIDInfo ParseVelvetraIdInfo(string velvetraIDKey, Dictionary<string, object> item)
        {
            // Email
            string email = !item.ContainsKey("Email") || item["Email"] == null ? string.Empty : item["Email"].ToString();

            // Name
            string name = !item.ContainsKey("Name") || item["Name"] == null ? string.Empty : item["Name"].ToString();

            // UserName
            string userName = !item.ContainsKey("UserName") || item["UserName"] == null ? string.Empty : item["UserName"].ToString();

            // FacebookId
            string facebookId = !item.ContainsKey("FacebookId") || item["FacebookId"] == null ? string.Empty : item["FacebookId"].ToString();

            // BirthDate
            string birthDate = !item.ContainsKey("BirthDate") || item["BirthDate"] == null ? string.Empty : item["BirthDate"].ToString();

            // Gender
            string gender = !item.ContainsKey("Gender") || item["Gender"] == null ? string.Empty : item["Gender"].ToString();

            // Phone
            string phone = !item.ContainsKey("Phone") || item["Phone"] == null ? string.Empty : item["Phone"].ToString();

            // ZipCode
            string zipCode = !item.ContainsKey("ZipCode") || item["ZipCode"] == null ? string.Empty : item["ZipCode"].ToString();

            // Address
            string address = !item.ContainsKey("Address") || item["Address"] == null ? string.Empty : item["Address"].ToString();

            // AddressNumber
            string addressNumber = !item.ContainsKey("AddressNumber") || item["AddressNumber"] == null ? string.Empty : item["AddressNumber"].ToString();

            // Neighborhood
            string neighborhood = !item.ContainsKey("Neighborhood") || item["Neighborhood"] == null ? string.Empty : item["Neighborhood"].ToString();

            // State
            string state = !item.ContainsKey("State") || item["State"] == null ? string.Empty : item["State"].ToString();

            // City
            string city = !item.ContainsKey("City") || item["City"] == null ? string.Empty : item["City"].ToString();

            // AuthToken
            string authToken = !item.ContainsKey("AuthToken") || item["AuthToken"] == null ? string.Empty : item["AuthToken"].ToString();

            // Picture
            string picture = !item.ContainsKey("Picture") || item["Picture"] == null ? string.Empty : item["Picture"].ToString();

            VelvetraIDInfo velvetraIDInfo = new VelvetraIDInfo
            {
                Address = address,
                AddressNumber = addressNumber,
                AuthToken = authToken,
                City = city,
                Email = email,
                FacebookId = facebookId,
                Gender = gender,
                Name = name,
                Neighborhood = neighborhood,
                Phone = phone,
                Picture = picture,
                State = state,
                UserName = userName,
                ZipCode = zipCode,
                VelvetraIDKey = velvetraIDKey
            };

            return velvetraIDInfo;
        }
        #endregion PrivateMethods
    }
}
