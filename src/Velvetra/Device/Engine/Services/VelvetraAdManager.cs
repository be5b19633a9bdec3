/*
 * Fetches ads over an injected network manager and reports each result through OnGetAdCompleted or
 * OnGetAdError. Each GetAdAsync call queues its ad index, attaches the two handlers and posts the
 * request's fields as a form. Every handler call whose URL equals the last URL sent dequeues one
 * index, so replies are matched to requests by order alone. When the queue empties, both handlers
 * detach from the current network manager. A reply is parsed only if it contains "AdReturn": code
 * 0 gives a full ad, any other code gives only the code and message, and a parse failure or other
 * reply becomes an error.
 */
namespace Velvetra.Device.Engine.Services
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    using UnityEngine;

    using Velvetra.Device.Engine.Network;
    using Velvetra.Device.Engine.Serialization;

    public class VelvetraADManager
    {
        #region PrivateMembers
        /// <summary>
        /// The manager that the handlers detach from when the queue empties; the two-argument
        /// GetAdAsync overwrites it.
        /// </summary>
        private INetworkManager _networkManager;
        private ISerializationManager _serializationManager;
        /// <summary>
        /// Services version substituted into the ad URL template on every request.
        /// </summary>
        private int _version;
        #endregion PrivateMembers

        #region Events
        public event GetAdCompleted OnGetAdCompleted
        {
            add { _getAdCompleted += value; }
            remove { _getAdCompleted -= value; }
        }
        public event GetAdError OnGetAdError
        {
            add { _getAdError += value; }
            remove { _getAdError -= value; }
        }
        #endregion Events

        #region Delegates
        public delegate void GetAdCompleted(object sender, RetrieveAdArgs e); 
        public delegate void GetAdError(object sender, RetrieveAdArgs e);
        #endregion Delagates

        #region PrivateFields
        private GetAdCompleted _getAdCompleted;
        private GetAdError _getAdError;
        /// <summary>
        /// URL of the most recent request, compared to each reply URL by exact string equality. The
        /// template and version do not change per instance, so every request here gets the same URL
        /// and the check only skips replies to other URLs on the shared manager.
        /// </summary>
        private string _lastUrl;
        /// <summary>
        /// One index per pending request, oldest first; replies arrive in request order.
        /// </summary>
        private Queue<int> _adIndexes = new Queue<int>();
        #endregion PrivateFields

        #region Constructor
        public VelvetraADManager(int velvetraServicesVersion, INetworkManager networkManager, ISerializationManager serializationManager)
        {
            // Nothing is attached here; the first GetAdAsync call attaches the handlers.
            _networkManager = networkManager; _serializationManager = serializationManager; _version = velvetraServicesVersion;
        }
        #endregion Constructor

        #region MethodsPublic
        /// <summary>
        /// Sends one ad request and returns at once; the result arrives later through one of the
        /// two events, carrying this request's AdIndex.
        /// </summary>
        public void GetAdAsync(RetrieveAdRequest request)
        {
            // The handlers are attached once, however many requests are pending.
            _adIndexes.Enqueue(request.AdIndex);
            // Removing before adding keeps at most one copy of each handler; removal matches by
            // target and method, so this new delegate removes an earlier one, and removing an
            // absent handler does nothing.
            _networkManager.OnGetStringCompleted -= new GetStringCompleted(_networkManager_OnGetStringCompleted);
            _networkManager.OnGetStringError -= new GetStringError(_networkManager_OnGetStringError);
            _networkManager.OnGetStringCompleted += new GetStringCompleted(_networkManager_OnGetStringCompleted);
            _networkManager.OnGetStringError += new GetStringError(_networkManager_OnGetStringError);

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("productKey", request.ProductKey);
            parameters.Add("velvetraIdKey", request.VelvetraIDKey);
            parameters.Add("adIndex", request.AdIndex.ToString());
            parameters.Add("deviceTypeCode", request.DeviceTypeCode.ToString());
            parameters.Add("deviceString", request.DeviceString);
            // Width and height use current-culture ToString, unlike the coordinates, so a locale
            // with a comma decimal separator sends 1080.5 as "1080,5".
            parameters.Add("deviceWidth", request.DeviceWidth.ToString());
            parameters.Add("deviceHeight", request.DeviceHeight.ToString());
            // Coordinates come from the request's GeolocationPosition and are formatted with the
            // invariant culture.
            parameters.Add("latitude", request.GeolocationPosition.Latitude.ToString(CultureInfo.InvariantCulture));
            parameters.Add("longitude", request.GeolocationPosition.Longitude.ToString(CultureInfo.InvariantCulture));
            parameters.Add("clientVersion", request.ClientVersion);

            // The version replaces "{0}" in the template, e.g. version 3 puts "3" where "{0}"
            // stood.
            _lastUrl = Constants.URI_AD_RETRIEVE.Replace("{0}", _version.ToString());

            // The index was queued before sending, so a reply delivered during this call still
            // finds it.
            _networkManager.GetStringAsync(_lastUrl, "POST", parameters);
        }

        /// <summary>
        /// Same request as the overload above, sent through the given network manager; it is also
        /// the one that gets the handlers attached here, and it replaces the one given at
        /// construction so the handlers detach from it.
        /// </summary>
        public void GetAdAsync(RetrieveAdRequest request, INetworkManager networkManager)
        {
            _adIndexes.Enqueue(request.AdIndex);
            // From here on the handlers detach from this manager when the queue empties; handlers
            // attached to a manager given earlier stay attached to that manager.
            _networkManager = networkManager;
            networkManager.OnGetStringCompleted -= new GetStringCompleted(_networkManager_OnGetStringCompleted);
            networkManager.OnGetStringError -= new GetStringError(_networkManager_OnGetStringError);
            networkManager.OnGetStringCompleted += new GetStringCompleted(_networkManager_OnGetStringCompleted);
            networkManager.OnGetStringError += new GetStringError(_networkManager_OnGetStringError);

            Dictionary<string, string> parameters = new Dictionary<string, string>();

            parameters.Add("productKey", request.ProductKey);
            parameters.Add("velvetraIdKey", request.VelvetraIDKey);
            parameters.Add("adIndex", request.AdIndex.ToString());
            parameters.Add("deviceTypeCode", request.DeviceTypeCode.ToString());
            parameters.Add("deviceString", request.DeviceString);
            parameters.Add("deviceWidth", request.DeviceWidth.ToString());
            parameters.Add("deviceHeight", request.DeviceHeight.ToString());
            parameters.Add("latitude", request.GeolocationPosition.Latitude.ToString(CultureInfo.InvariantCulture));
            parameters.Add("longitude", request.GeolocationPosition.Longitude.ToString(CultureInfo.InvariantCulture));
            parameters.Add("clientVersion", request.ClientVersion);

            // This is the same URL the first overload builds, so replies from either overload pass
            // the same URL check.
            _lastUrl = Constants.URI_AD_RETRIEVE.Replace("{0}", _version.ToString());
            networkManager.GetStringAsync( _lastUrl, "POST", parameters);
        }

        #endregion MethodsPublic

        #region ComponentEnvironment
        /// <summary>
        /// Errors for other URLs are skipped; the last pending request detaches both handlers. The
        /// network error text is passed on as Message.
        /// </summary>
        private void _networkManager_OnGetStringError(object sender, GetStringArgs e)
        {
            // Any other URL leaves the queue and the handlers untouched.
            if (e.Url != _lastUrl)
                return;

            // The oldest pending index is taken: with 2 then 5 queued, the first matching reply or
            // error is reported as ad 2 and the next as ad 5; an empty queue makes Dequeue throw
            // InvalidOperationException.
            int adIndex = _adIndexes.Dequeue();
            if (_adIndexes.Count == 0)
            {
                _networkManager.OnGetStringCompleted -= new GetStringCompleted(_networkManager_OnGetStringCompleted);
                _networkManager.OnGetStringError -= new GetStringError(_networkManager_OnGetStringError);
            }
            if (_getAdError != null)
            {
                // Error args carry only AdIndex and the network error text; AdReturnCode and the
                // other numeric fields stay 0 and the other strings null.
                _getAdError(this, new RetrieveAdArgs
                {
                    AdIndex = adIndex,
                    Message = e.Value
                });
            }
        }

        /// <summary>
        /// Replies for other URLs are skipped and leave the handlers attached; the last pending
        /// request detaches both.
        /// </summary>
        private void _networkManager_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            if (e.Url != _lastUrl)
                return;

            int adIndex = _adIndexes.Dequeue();
            // The count is checked after the dequeue, so the reply to the last pending request is
            // the one that detaches the handlers.
            if (_adIndexes.Count == 0)
            {
                _networkManager.OnGetStringCompleted -= new GetStringCompleted(_networkManager_OnGetStringCompleted);
                _networkManager.OnGetStringError -= new GetStringError(_networkManager_OnGetStringError);
            }

            // Only replies that contain "AdReturn" are parsed; any other reply is reported as an
            // error.
            if (!string.IsNullOrEmpty(e.Value) && e.Value.Contains("AdReturn"))
            {
                // Without a completed subscriber, a reply containing "AdReturn" is not parsed and
                // no event is raised, though its index has still been consumed.
                if (_getAdCompleted != null && !string.IsNullOrEmpty(e.Value))
                {
                    try
                    {
                        // The cast expects a JSON object as Dictionary<string, object>; an array,
                        // a plain value or a null result makes this or a later step throw into the
                        // catch.
                        Dictionary<string, object> json = (Dictionary<string, object>)_serializationManager.JsonDeserialize(e.Value);

                        // AdReturnCode
                        int adReturnCode = Convert.ToInt32(json["AdReturnCode"]);

                        // Message
                        string message = json["Message"] == null ? string.Empty : json["Message"].ToString();

                        // AdReturnCode and Message must be present keys, or the indexer throws
                        // into the catch. Convert.ToInt32 turns a null value into 0, so
                        // "AdReturnCode": null is treated as success.
                        if (adReturnCode == 0)
                        {
                            // AdSource
                            int adSource = Convert.ToInt32(json["AdSource"]);

                            // PubId
                            string pubId = json["PubId"] == null ? string.Empty : json["PubId"].ToString();

                            // ImageUrl
                            string imageUrl = json["ImageUrl"] == null ? string.Empty : json["ImageUrl"].ToString();

                            // AdTargetType
                            int adTargetType = Convert.ToInt32(json["AdTargetType"]);

                            // TargetKey
                            string targetKey = json["TargetKey"] == null ? string.Empty : json["TargetKey"].ToString();

                            // On code 0, AdSource, AdTargetType, PubId, ImageUrl and TargetKey
                            // must all be present keys; null strings become empty and null numbers
                            // become 0.
                            _getAdCompleted(this, new RetrieveAdArgs
                            {
                                AdIndex = adIndex,
                                AdReturnCode = adReturnCode,
                                AdTargetType = adTargetType,
                                AdSource = adSource,
                                ImageUrl = imageUrl,
                                Message = message,
                                PubId = pubId,
                                TargetKey = targetKey,
                                JsonString = e.Value
                            });
                        }
                        else
                        {
                            // A non-zero code is still delivered through the completed event, not
                            // the error event, with zeros and empty strings in place of the ad
                            // fields.
                            _getAdCompleted(this, new RetrieveAdArgs
                            {   
                                AdIndex = adIndex,
                                AdReturnCode = adReturnCode,
                                AdTargetType = 0,
                                AdSource = 0,
                                ImageUrl = string.Empty,
                                Message = message,
                                PubId = string.Empty,
                                TargetKey = string.Empty,
                                JsonString = e.Value
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        // A reply that fails to parse is reported as an error, not as an ad.
                        if (_getAdError != null)
                        {
                            // AdReturnCode is 0 here too, so a parse failure is told apart from a
                            // success only by which event fires.
                            _getAdError(this, new RetrieveAdArgs
                            {   
                                AdIndex = adIndex,
                                AdReturnCode = 0,
                                AdTargetType = 0,
                                AdSource = 0,
                                ImageUrl = string.Empty,
                                Message = ex.Message,
                                PubId = string.Empty,
                                TargetKey = string.Empty,
                                JsonString = e.Value
                            });
                        }
                    }
                }
            }
            else if (_getAdError != null)
            {
                // Reached for a null or empty reply or one lacking "AdReturn"; the raw reply text,
                // null or empty included, becomes Message.
                _getAdError(this, new RetrieveAdArgs
                {
                    AdIndex = adIndex,
                    Message = e.Value
                });
            }
        }
        #endregion ComponentEnvironment
    }
}
