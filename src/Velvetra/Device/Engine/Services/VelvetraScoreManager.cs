/*
 * Submits a score and fetches a ranking from a remote service, posting form values through an
 * INetworkManager that must be assigned via NetworkManager before either request. Each request
 * attaches a completed and an error handler to that manager's shared events right before posting.
 * Each handler reacts only to URLs containing its endpoint word, detaches its own pair, and turns
 * the JSON reply into SubmitScoreArgs or RetrieveScoreArgs holding a return code, message and
 * ScoreItem list. Results and failures go out through four events whose backing delegates
 * RemoveEvents clears together. Plain argument and request classes with settable properties
 * follow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Velvetra.Device.Engine.Network;
using Velvetra.Device.Engine.Location;
using Velvetra.Device.Engine.Serialization;

namespace Velvetra.Device.Engine.Services
{
    public class VelvetraScoreManager
    {

        /// <summary>
        /// Network manager for both requests and their reply events; it is set only through
        /// NetworkManager, and while null either request throws on its first line.
        /// </summary>
        private INetworkManager _manager;
        private ISerializationManager _serializationManager;

        private int _version;
        private int _deviceTypeCode;

        private string _productKey;
        private string _deviceString;
        private string _clientVersion;
        private IGeolocationManager _geolocationManager;


        public delegate void SubmitScoreCompleted(object sender, SubmitScoreArgs e);

        /// <summary>
        /// Backing delegates for the four events; each is null until a listener is added, and each
        /// raise checks for null first.
        /// </summary>
        private SubmitScoreCompleted _submitScoreCompleted;
        public event SubmitScoreCompleted OnSubmitScoreCompleted
        {
            add { _submitScoreCompleted += value; }
            remove { _submitScoreCompleted -= value; }
        }

        /// <summary>
        /// Error listeners get the network error text in Message, or, for a submit reply with a
        /// nonzero return code, that code and the service message.
        /// </summary>
        public delegate void SubmitScoreError(object sender, SubmitScoreArgs e);
        private SubmitScoreError _submitScoreError;
        public event SubmitScoreError OnSubmitScoreError
        {
            add { _submitScoreError += value; }
            remove { _submitScoreError -= value; }
        }

        /// <summary>
        /// Completed listeners get the ranking return code, message and entries in reply order.
        /// </summary>
        public delegate void RetrieveScoreCompleted(object sender, RetrieveScoreArgs e);
        private RetrieveScoreCompleted _retrieveScoreCompleted;
        public event RetrieveScoreCompleted OnRetrieveScoreCompleted
        {
            add { _retrieveScoreCompleted += value; }
            remove { _retrieveScoreCompleted -= value; }
        }

        public delegate void RetrieveScoreError(object sender, RetrieveScoreArgs e);
        private RetrieveScoreError _retrieveScoreError;
        public event RetrieveScoreError OnRetrieveScoreError
        {
            add { _retrieveScoreError += value; }
            remove { _retrieveScoreError -= value; }
        }

        /// <summary>
        /// Must be set before SubmitScoreAsync or RetrieveScoreAsync; handlers detach from
        /// whichever manager _manager holds when a reply arrives, so replacing it while a request
        /// is pending leaves that request's handlers on the old manager.
        /// </summary>
        public INetworkManager NetworkManager
        {
            get { return _manager; }
            set { _manager = value; }
        }

        public void SubmitScoreAsync(SubmitScoreRequest request)
        {
            // Handlers are attached before the post is sent, so a reply raised during or right
            // after the call still finds them.
            _manager.OnGetStringCompleted += _networkManager_SubmitScore_OnGetStringCompleted;

            _manager.OnGetStringError += _networkManager_SubmitScore_OnGetStringError;


            var values = new Dictionary<string, string>();

            // request supplies the user key, token and score; product, device and client fields
            // come from EvritroConstants, and hardware ID and position from ManagerHelper rather
            // than the assigned manager.
            values.Add("productKey", EvritroConstants.ProductKey);
            values.Add("velvetraIdKey", request.VelvetraID);
            values.Add("authToken", request.AuthToken);
            values.Add("score", request.Score.ToString());
            values.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
            values.Add("deviceString", ManagerHelper.Hardware.ID);
            // Invariant culture sends coordinates with a dot separator, so 51.5 is posted as
            // "51.5" on any device language.
            values.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString(CultureInfo.InvariantCulture));
            values.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString(CultureInfo.InvariantCulture));
            values.Add("clientVersion", EvritroConstants.ClientVersion);

            // Every "{0}" in the submit endpoint template becomes the services version number.
            _manager.GetStringAsync(Constants.URI_SCORE_SUBMIT.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", values);
        }

        void _networkManager_SubmitScore_OnGetStringError(object sender, GetStringArgs e)
        {
            // Only errors for the score-sending endpoint are handled; others leave both submit
            // handlers attached.
            if (!e.Url.Contains("sendscore"))
                return;

            _manager.OnGetStringCompleted -= _networkManager_SubmitScore_OnGetStringCompleted;
            _manager.OnGetStringError -= _networkManager_SubmitScore_OnGetStringError;

            // Message carries the network error text from e.Value; ScoreReturnCode stays 0 and
            // Items stays an empty list.
            if (_submitScoreError != null)
                _submitScoreError(this, new SubmitScoreArgs { Message = e.Value });
        }

        public void RetrieveScoreAsync(RetrieveScoreRequest request)
        {
            _manager.OnGetStringCompleted += _networkManager_retrieveScore_OnGetStringCompleted;

            _manager.OnGetStringError += _networkManager_retrieveScore_OnGetStringError;


            var values = new Dictionary<string, string>();

            // Ranking requests post only the product key and the user key, with no token, device
            // or position fields.
            values.Add("productKey", EvritroConstants.ProductKey);
            values.Add("velvetraIdKey", request.VelvetraIDKey);

            _manager.GetStringAsync(Constants.URI_SCORE_RETRIEVE.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", values);
        }

        void _networkManager_retrieveScore_OnGetStringError(object sender, GetStringArgs e)
        {
            // Only errors from the ranking endpoint are handled; others leave both ranking
            // handlers attached.
            if (!e.Url.Contains("getranking"))
                return;

            _manager.OnGetStringCompleted -= _networkManager_retrieveScore_OnGetStringCompleted;
            _manager.OnGetStringError -= _networkManager_retrieveScore_OnGetStringError;

            // As with submit errors, only Message is filled, from the network error text.
            if (_retrieveScoreError != null)
                _retrieveScoreError(this, new RetrieveScoreArgs { Message = e.Value });

        }

        /// <summary>
        /// Replies for other URLs are skipped; on its own reply the handler detaches both retrieve
        /// handlers first, and nothing is parsed or raised when no one listens or the reply is
        /// empty, so an empty reply produces no event.
        /// </summary>
        void _networkManager_retrieveScore_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("getranking"))
                return;

            _manager.OnGetStringCompleted -= _networkManager_retrieveScore_OnGetStringCompleted;
            _manager.OnGetStringError -= _networkManager_retrieveScore_OnGetStringError;

            if (_retrieveScoreCompleted != null && !string.IsNullOrEmpty(e.Value))
            {
                // The reply must deserialize to a dictionary with ScoreReturnCode, Message and
                // ScoreItems entries; a missing key makes the indexer throw, after the handlers
                // are already detached.
                var jsonObj = (Dictionary<string, object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);

                var returnCode = Convert.ToInt32(jsonObj["ScoreReturnCode"]);
                var message = jsonObj["Message"] == null
                                                      ? string.Empty
                                                      : jsonObj["Message"].ToString();

                RetrieveScoreArgs args = new RetrieveScoreArgs
                {
                    ScoreReturnCode = returnCode,
                    Message = message
                };

                // ScoreItems must be a list of dictionaries copied in order: numbers go through
                // Convert.ToInt32, where null gives 0, and null text becomes an empty string, so
                // an entry with Position 1, Username null, Score 900 becomes Position 1, Username
                // "", Score 900.
                var scoreItems = (List<Dictionary<string, object>>)jsonObj["ScoreItems"];
                for (int i = 0; i < scoreItems.Count; i++)
                {
                    Dictionary<string, object> item = scoreItems[i];

                    var position = Convert.ToInt32(item["Position"]);
                    var velvetraId = item["VelvetraIdKey"] == null
                                                           ? string.Empty
                                                           : item["VelvetraIdKey"].ToString();
                    var username = item["Username"] == null
                                                           ? string.Empty
                                                            : item["Username"].ToString();
                    var score = Convert.ToInt32(item["Score"]);
                    var deviceTypeCode = Convert.ToInt32(item["DeviceTypeCode"]);
                    var countryCode = item["CountryCode"] == null
                                                          ? string.Empty
                                                          : item["CountryCode"].ToString();

                    args.Items.Add(new ScoreItem
                    {
                        CountryCode = countryCode,
                        DeviceTypeCode = deviceTypeCode,
                        Position = position,
                        Score = score,
                        VelvetraIdKey = velvetraId,
                        Username = username
                    });
                }

                // Raised once, after every entry has been added.
                _retrieveScoreCompleted(this, args);
            }
        }

        /// <summary>
        /// Replies for other URLs are skipped; on its own reply the handler detaches both submit
        /// handlers first, and no listener or an empty reply means nothing is parsed or raised.
        /// </summary>
        void _networkManager_SubmitScore_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("sendscore"))
                return;

            _manager.OnGetStringCompleted -= _networkManager_SubmitScore_OnGetStringCompleted;
            _manager.OnGetStringError -= _networkManager_SubmitScore_OnGetStringError;

            // Because the error event below sits inside this block, a nonzero code reaches error
            // listeners only when a completed listener is also attached.
            if (_submitScoreCompleted != null && !string.IsNullOrEmpty(e.Value))
            {
                var jsonObj = (System.Collections.Generic.Dictionary<string, object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);

                var returnCode = Convert.ToInt32(jsonObj["ScoreReturnCode"]);
                var message = jsonObj["Message"] == null 
                                                      ? string.Empty 
                                                      : jsonObj["Message"].ToString();

                // A nonzero return code goes to error listeners first, but parsing continues, so a
                // code of 2 raises the error event with code 2 and then the completed event with
                // code 2 and any items.
                if (returnCode != 0 && _submitScoreError != null)
                {
                    _submitScoreError(this, new SubmitScoreArgs { Message = message, ScoreReturnCode = returnCode });
                }

                SubmitScoreArgs args = new SubmitScoreArgs
                {
                    ScoreReturnCode = returnCode,
                    Message = message
                };

                // Entries are built the same way as in the ranking reply: null text becomes an
                // empty string and null numbers become 0.
                var scoreItems = (System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>>)jsonObj["ScoreItems"];
                for (int i = 0; i < scoreItems.Count; i++)
                {
                    System.Collections.Generic.Dictionary<string, object> item = scoreItems[i];

                    var position = Convert.ToInt32(item["Position"]);
                    var velvetraId = item["VelvetraIdKey"] == null 
                                                           ? string.Empty 
                                                           : item["VelvetraIdKey"].ToString();
                    var username = item["Username"] == null 
                                                           ? string.Empty 
                                                            : item["Username"].ToString();
                    var score = Convert.ToInt32(item["Score"]);
                    var deviceTypeCode = Convert.ToInt32(item["DeviceTypeCode"]);
                    var countryCode = item["CountryCode"] == null 
                                                          ? string.Empty 
                                                          : item["CountryCode"].ToString();

                    args.Items.Add(new ScoreItem
                    {
                        CountryCode = countryCode,
                        DeviceTypeCode = deviceTypeCode,
                        Position = position,
                        Score = score,
                        VelvetraIdKey = velvetraId,
                        Username = username
                    });
                }

                // Raised for any return code, once every entry has been copied.
                _submitScoreCompleted(this, args);
            }
        }

        /// <summary>
        /// Drops every listener of all four events at once; network handlers already attached to
        /// _manager stay attached until their reply arrives.
        /// </summary>
        internal void RemoveEvents()
        {
            _submitScoreCompleted = null;
            _submitScoreError = null;
            _retrieveScoreCompleted = null;
            _retrieveScoreError = null;
        }
    }
    public class UpdateUsernameArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the id return code.
        /// </summary>
        /// <value>The id return code.</value>
        public int IdReturnCode { get; set; }
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
    }

    public class SubmitFeedbackArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the id return code.
        /// </summary>
        /// <value>The id return code.</value>
        public int IdReturnCode { get; set; }

        public string VelvetraIdKey { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
    }

    public class SubmitScoreArgs : EventArgs
    {
        /// <summary>
        /// Items starts as an empty list, so the reply handlers can add to it directly and error
        /// events carry an empty list rather than null.
        /// </summary>
        public SubmitScoreArgs()
        {
            this.Items = new List<ScoreItem>();
        }

        /// <summary>
        /// Gets or sets the score return code.
        /// </summary>
        /// <value>The score return code.</value>
        public int ScoreReturnCode { get; set; }
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }

        /// <summary>
        /// Filled in reply order from the ScoreItems array.
        /// </summary>
        public List<ScoreItem> Items { get; set; }
    }

    /// <summary>
    /// VelvetraID is posted under the "velvetraIdKey" field.
    /// </summary>
    public class SubmitScoreRequest
    {
        /// <summary>
        /// Gets or sets the velvetra Id.
        /// </summary>
        /// <value>The velvetra Id.</value>
        public string VelvetraID { get; set; }
        /// <summary>
        /// Gets or sets the auth token.
        /// </summary>
        /// <value>The auth token.</value>
        public string AuthToken { get; set; }
        /// <summary>
        /// Gets or sets the score.
        /// </summary>
        /// <value>The score.</value>
        public int Score { get; set; }
    }
    public class UpdateUsernameRequest
    {
        /// <summary>
        /// Gets or sets the velvetra Id key.
        /// </summary>
        /// <value>The velvetra Id key.</value>
        public string VelvetraIDKey { get; set; }
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>The username.</value>
        public string Username { get; set; }
    }
}
