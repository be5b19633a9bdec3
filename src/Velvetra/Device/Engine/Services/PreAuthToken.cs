/*
 * Requests a pre-authorization token from the services and reports the outcome through
 * OnGetPreAuthTokenCompleted. GetPreAuthToken builds the POST parameters from constants and the
 * hardware ID, attaches two handlers to the shared ManagerHelper.Network events, and sends the
 * request. The handlers ignore replies for other URLs, then detach themselves and raise the event
 * once. A non-success code yields only the code and message, while success adds the token,
 * services version and URL.
 */
namespace Velvetra.Device.Engine.Services
{
    using System.Collections.Generic;
    using System;

    using UnityEngine;

    using Velvetra.Device.Engine.Network;
    using Velvetra.Device.Engine.Services;
    using Velvetra.Device.Engine.Serialization;

    public class PreAuthToken
    {
        #region EventHandler
        public event GetPreAuth OnGetPreAuthTokenCompleted
        {
            add { _getPreAuthToken += value; }
            remove { _getPreAuthToken -= value; }
        }
        #endregion EventHandler

        #region Delegates
        public delegate void GetPreAuth(object sender, PreAuthTokenArgs e);
        #endregion Delegates

        #region Fields
        /// <summary>
        /// Subscribers of OnGetPreAuthTokenCompleted; a matching reply that arrives with no
        /// subscribers is dropped without being deserialized.
        /// </summary>
        private GetPreAuth _getPreAuthToken = null;
        #endregion Fields

        #region Methods (Public)
        #endregion Methods (Public)

        public void GetPreAuthToken()
        {
            #region Preparation
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("productKey", EvritroConstants.ProductKey);
            parameters.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
            parameters.Add("deviceString", ManagerHelper.Hardware.ID);
            parameters.Add("clientVersion", EvritroConstants.ClientVersion);

            // The handlers are attached before sending so that an early reply is not missed, and
            // only once however many requests are pending.
            ManagerHelper.Network.OnGetStringCompleted -=
                new GetStringCompleted(Network_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -=
               new GetStringError(Network_OnGetStringError);
            ManagerHelper.Network.OnGetStringCompleted +=
                new GetStringCompleted(Network_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError +=
               new GetStringError(Network_OnGetStringError);

            // The template's "{0}" is replaced with the services version; concatenating
            // string.Empty turns the version into a string whatever its type.
            string url = Constants.URI_PRE_AUTH_TOKEN.Replace("{0}",
                EvritroConstants.VelvetraServicesVersion + string.Empty);
            ManagerHelper.Network.GetStringAsync(url, "POST", parameters);
            #endregion Preparation
        }

        #region Component Events
        /// <summary>
        /// Errors for other URLs are skipped. On this request's network error, subscribers get
        /// IdReturnCode -1 (not a success) and the error text as Message; the token strings are null.
        /// </summary>
        private void Network_OnGetStringError(object sender, GetStringArgs e)
        {
            // This is a substring test, so any reply on the shared manager whose URL contains this
            // text is handled as this request's reply.
            if (!e.Url.Contains("GetPreAuthToken"))
                return;

            // Removing a newly built delegate works because delegate equality compares target and
            // method, so these removals match the instances added before sending.
            ManagerHelper.Network.OnGetStringCompleted -=
                new GetStringCompleted(Network_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -=
                new GetStringError(Network_OnGetStringError);

            if (_getPreAuthToken != null)
                _getPreAuthToken(this, new PreAuthTokenArgs { IdReturnCode = (IdReturnCode)(-1), Message = e.Value });
        }

        private void Network_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("GetPreAuthToken"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -=
                new GetStringCompleted(Network_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -=
                new GetStringError(Network_OnGetStringError);

            if (_getPreAuthToken == null)
                return;

            // Deserializes the string
            Dictionary<string, object> deserializedValue = (Dictionary<string, object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);

            // Creates and fills
            PreAuthTokenArgs preAuthTokenArgs = new PreAuthTokenArgs();

            // Evaluates the return code and sends a message to the subscribers
            IdReturnCode idReturnCode = (IdReturnCode)Enum.Parse(typeof(IdReturnCode), deserializedValue["IdReturnCode"].ToString(), false);
            // Enum.Parse above reads the code as a name or as number text, case-sensitively; an
            // unknown name or a missing IdReturnCode key throws inside the network callback.
            preAuthTokenArgs.IdReturnCode = idReturnCode;

            // Message is read by direct indexing, so the key must exist even when its value is
            // null; a null value becomes an empty string.
            string message = deserializedValue["Message"] == null ? string.Empty : deserializedValue["Message"].ToString();
            preAuthTokenArgs.Message = message;    
            switch (idReturnCode)
            {
                // Success is reported only after the token fields below are filled in; any other
                // code is reported once, with its message only.
                case IdReturnCode.RC_SUCCESS:
                    break;

                default:

                    _getPreAuthToken(this, preAuthTokenArgs);                    
                    return;
            }

            // The three fields below are also read by indexing and must be present, and a null
            // value becomes an empty string, e.g. "PreAuthToken": null gives PreAuthToken "".
            string preAuthToken = string.Empty;
            // Preatuh token
            preAuthToken = deserializedValue["PreAuthToken"] == null ? string.Empty : deserializedValue["PreAuthToken"].ToString();
            preAuthTokenArgs.PreAuthToken = preAuthToken;

            // Services version
            string services = deserializedValue["ServicesVersion"] == null ? string.Empty : deserializedValue["ServicesVersion"].ToString();
            preAuthTokenArgs.Services = services;

            // Ulr
            string url = deserializedValue["URL"] == null ? string.Empty : deserializedValue["URL"].ToString();
            // The reply's URL value is stored in the property named ULR.
            preAuthTokenArgs.ULR = url;

            // Success raises the event here, once, with the message, token, services version and
            // URL all filled.
            _getPreAuthToken(this, preAuthTokenArgs);
        }
        #endregion Component Environment
    }
}
