/*
 * Creates payment orders on a remote service and confirms them by posting form values over the
 * shared ManagerHelper.Network, reporting replies through two events. Each public call subscribes
 * a matching pair of completed and error handlers to that shared network object just before
 * posting. Because other requests raise the same network events, each handler acts only on replies
 * whose URL contains its own endpoint word, then unsubscribes its pair. Create replies become
 * CreateOrderResponseArgs with a return code and order key; confirm replies become a single bool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Velvetra.Device.Engine.Services {
    public class VelvetraPayManager {

        /// <summary>
        /// Signature for create-order listeners; e carries the parsed return code and order key, or
        /// -1 and an empty key after a network error.
        /// </summary>
        public delegate void CreateOrderCompleted(object sender, CreateOrderResponseArgs e);

        /// <summary>
        /// Backing delegate for OnCreateOrderCompleted; it stays null until a listener is added,
        /// which is why every raise checks it first.
        /// </summary>
        private CreateOrderCompleted _createOrderCompleted;
        public event CreateOrderCompleted OnCreateOrderCompleted
        {
            add { _createOrderCompleted += value; }
            remove { _createOrderCompleted -= value; }
        }

        /// <summary>
        /// Confirm listeners get true only when the service answers with return code 0, and false
        /// for any other code or a network error.
        /// </summary>
        public delegate void ConfirmOrderCompleted(object sender, bool e);

        private ConfirmOrderCompleted __confirmOrderCompleted;
        public event ConfirmOrderCompleted OnConfirmOrderCompleted
        {
            add { __confirmOrderCompleted += value; }
            remove { __confirmOrderCompleted -= value; }
        }

        /// <summary>
        /// Both reply handlers skip replies and errors for other URLs and detach both network
        /// subscriptions on their own, so one reply ends the listening for this request, whether it
        /// succeeds or fails.
        /// </summary>
        public void CreateOrder(int evritroPayTypeCode, int amount, string productItem, string broker)
        {
            // The handlers are attached before GetStringAsync is called, so a reply raised during
            // or right after the call still finds them.
            ManagerHelper.Network.OnGetStringCompleted += Network_OnGetStringCompleted;

            ManagerHelper.Network.OnGetStringError += Network_OnGetStringError;

            // Device, client and user fields are read from global state at call time, so the
            // current user and position must be available before calling.
            Dictionary<string, string> postValues = new Dictionary<string, string>();
            postValues.Add("productKey", EvritroConstants.ProductKey);
            postValues.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
            postValues.Add("deviceString", ManagerHelper.Hardware.ID);
            postValues.Add("clientVersion", EvritroConstants.ClientVersion);
            // Invariant culture keeps a dot as the decimal separator whatever the device language,
            // so a latitude of 40.5 is sent as "40.5" and never as "40,5".
            postValues.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString(CultureInfo.InvariantCulture));
            postValues.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString(CultureInfo.InvariantCulture));
            postValues.Add("evritroPayTypeCode", evritroPayTypeCode.ToString());
            postValues.Add("amount", amount.ToString());
            postValues.Add("evritroPayBrokerKey", broker);
            postValues.Add("productItem", productItem);
            postValues.Add("velvetraIdKey", ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey);
            postValues.Add("authToken", ManagerHelper.VelvetraID.CurrentUser.AuthToken);

            // String.Replace swaps every "{0}" in the endpoint template for the services version,
            // so a version of 2 puts "2" there; the reply comes back later through the handlers
            // attached above.
            ManagerHelper.Network.GetStringAsync(Constants.URI_PAY_CREATE_ORDER.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", postValues);
        }

        /// <summary>
        /// Confirms without the optional signature field.
        /// </summary>
        public void ConfirmOrder(string orderKey, string signedRequest) {
            ConfirmOrder(orderKey, signedRequest, null);
        }

        public void ConfirmOrder(string orderKey, string signedRequest, string signature)
        {
            ManagerHelper.Network.OnGetStringCompleted += Network_Confirm_OnGetStringCompleted;

            ManagerHelper.Network.OnGetStringError += Network_Confirm_OnGetStringError;

            Dictionary<string, string> postValues = new Dictionary<string, string>();
            postValues.Add("productKey", EvritroConstants.ProductKey);
            postValues.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
            postValues.Add("deviceString", ManagerHelper.Hardware.ID);
            postValues.Add("clientVersion", EvritroConstants.ClientVersion);
            postValues.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString(CultureInfo.InvariantCulture));
            postValues.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString(CultureInfo.InvariantCulture));

            postValues.Add("velvetraIdKey", ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey);
            postValues.Add("authToken", ManagerHelper.VelvetraID.CurrentUser.AuthToken);

            postValues.Add("orderKey", orderKey);
            postValues.Add("signedRequest", signedRequest);

            // The signature argument is posted under the field name unsignedRequest, and only when
            // it is neither null nor empty, so the short overload sends just orderKey and
            // signedRequest on top of the common fields.
            if (!string.IsNullOrEmpty(signature)) {
                postValues.Add("unsignedRequest", signature);
            }

            ManagerHelper.Network.GetStringAsync(Constants.URI_PAY_CONFIRM_ORDER.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", postValues);
        }

        private void Network_Confirm_OnGetStringCompleted(object sender, Network.GetStringArgs e)
        {
            // The shared network object raises this for every request made through it; replies
            // from other endpoints are ignored and leave this handler attached for its own reply.
            if (!e.Url.Contains("confirmorder"))
                return;

            // Both confirm handlers are detached before parsing, so listening ends even if the
            // reply cannot be parsed.
            ManagerHelper.Network.OnGetStringCompleted -= Network_Confirm_OnGetStringCompleted;
            ManagerHelper.Network.OnGetStringError -= Network_Confirm_OnGetStringError;

            // The reply must deserialize to a dictionary holding a ReturnCode entry;
            // Convert.ToInt32 turns a null value into 0.
            var jsonObj = ((Dictionary<string, object>)ManagerHelper.Serialization.JsonDeserialize(e.Value));
            var returnCode = Convert.ToInt32(jsonObj["ReturnCode"]);

            // e is true only for return code 0; a code of 5, for example, is reported as false.
            if (__confirmOrderCompleted != null)
                __confirmOrderCompleted(this, returnCode == 0);
        }

        /// <summary>
        /// A network error is reported as not paid.
        /// </summary>
        private void Network_Confirm_OnGetStringError(object sender, Network.GetStringArgs e)
        {
            // Same endpoint filter as the completed handler, so an error from another request does
            // not end this confirmation.
            if (!e.Url.Contains("confirmorder"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= Network_Confirm_OnGetStringCompleted;
            ManagerHelper.Network.OnGetStringError -= Network_Confirm_OnGetStringError;

            if (__confirmOrderCompleted != null)
                __confirmOrderCompleted(this, false);
        }

        private void Network_OnGetStringCompleted(object sender, Network.GetStringArgs e)
        {
            // Only replies from the create-order endpoint are handled; anything else leaves both
            // handlers attached for the real reply.
            if (!e.Url.Contains("createorder"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= Network_OnGetStringCompleted;
            ManagerHelper.Network.OnGetStringError -= Network_OnGetStringError;

            // The reply must be a dictionary with ReturnCode and EvritroPayOrderKey entries; a
            // null order key reaches listeners as an empty string rather than null.
            var jsonObj = ((Dictionary<string, object>)ManagerHelper.Serialization.JsonDeserialize(e.Value));
            var returnCode = Convert.ToInt32(jsonObj["ReturnCode"]);
            var orderKey = jsonObj["EvritroPayOrderKey"] == null ? string.Empty : jsonObj["EvritroPayOrderKey"].ToString();

            if (_createOrderCompleted != null)
                _createOrderCompleted(this, new CreateOrderResponseArgs() { 
                    ReturnCode = returnCode,
                    EvritroPayOrderKey = orderKey
                });
        }

        /// <summary>
        /// A network error is reported as a create event with ReturnCode -1 and no order key.
        /// </summary>
        private void Network_OnGetStringError(object sender, Network.GetStringArgs e)
        {
            if (!e.Url.Contains("createorder"))
                return;

            // Both create handlers are detached, so a later CreateOrder call starts from a fresh
            // pair of subscriptions.
            ManagerHelper.Network.OnGetStringCompleted -= Network_OnGetStringCompleted;
            ManagerHelper.Network.OnGetStringError -= Network_OnGetStringError;

            if (_createOrderCompleted != null)
                _createOrderCompleted(this, new CreateOrderResponseArgs() { ReturnCode = -1, EvritroPayOrderKey = string.Empty });
        }

    }
}
