/*
 * Sends account requests as POSTs with form parameters and turns the JSON replies into typed
 * events. The requests cover e-mail sign-in, re-authentication, broker sign-in, account creation,
 * username update, password reset, feedback and a usage report. Each request method subscribes a
 * pair of handlers to the shared ManagerHelper.Network events just before calling GetStringAsync,
 * and the handler that recognises its URL removes both, so the handlers exist only while a request
 * is outstanding. The three sign-in paths share one handler pair, which replaces CurrentUser and,
 * on success, saves the encrypted reply to auth.evritro. LoadAuthFile reads that file back to
 * restore CurrentUser and may re-authenticate, and Logout deletes it. The usage report instead
 * goes through a caller-supplied manager and fills Providers from its reply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Velvetra.Device.Engine.Network;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Services;

namespace Velvetra.Device.Engine.Services
{
    /// <summary>
    /// Wraps the account service calls. Every request subscribes its own handlers to the shared
    /// ManagerHelper.Network events; each handler skips replies and errors for other URLs, and on
    /// its own unsubscribes both of its request's handlers.
    /// </summary>
    public class VelvetraIDManager
    {
        /// <summary>
        /// The manager given to the most recent ReportProductUsage call; the usage reply handler
        /// unsubscribes from this instance, since that reply does not arrive through
        /// ManagerHelper.Network.
        /// </summary>
        private INetworkManager _manager;
        /// <summary>
        /// Backing fields for the public events; each stays null until a listener subscribes, and
        /// every raise site below checks for null first, so an outcome with no listener is dropped
        /// without error.
        /// </summary>
        private AuthenticateEmailCompleted _authenticateEmailCompleted;
        private AuthenticateError _authenticateError;
        private CreateVelvetraIdCompleted _createVelvetraIdCompleted;
        private CreateVelvetraIdError _createVelvetraIdError;
        private UpdateUserNameCompleted _updateUserNameCompleted;
        private UpdateUserNameError _updateUserNameError;
        private ResetPasswordCompleted _resetPasswordCompleted;
        private ResetPasswordError _resetPasswordError;
        private SubmitFeedbackCompleted _submitFeedbackCompleted;
        private SubmitFeedbackError _submitFeedbackError;
        /// <summary>
        /// Filled by the usage-report reply when its ReturnCode is 0, one entry per element of the
        /// reply's Providers array; entries are only appended and are never cleared in this class.
        /// </summary>
        public List<VelvetraIDProvider> Providers = new List<VelvetraIDProvider>();
        /// <summary>
        /// Static, so it is shared by every instance; set once a usage reply with a non-empty body
        /// arrives, whatever its ReturnCode, after which ReportProductUsage sends nothing. Until
        /// then every call sends a new report.
        /// </summary>
        public static bool HasReportedUsage = false;

        /// <summary>
        /// Each operation has a completed and an error delegate taking the same argument type; the
        /// error raises fill only Message, with the network error text or an exception message.
        /// </summary>
        public delegate void AuthenticateEmailCompleted(object sender, AuthenticateEmailResponseArgs e);
        public delegate void AuthenticateError(object sender, AuthenticateEmailResponseArgs e);
        public delegate void CreateVelvetraIdCompleted(object sender, CreateVelvetraIDArgs e);
        public delegate void CreateVelvetraIdError(object sender, CreateVelvetraIDArgs e);
        public delegate void UpdateUserNameCompleted(object sender, UpdateUsernameArgs e);
        public delegate void UpdateUserNameError(object sender, UpdateUsernameArgs e);
        public delegate void ResetPasswordCompleted(object sender, ResetPasswordArgs e);
        public delegate void ResetPasswordError(object sender, ResetPasswordArgs e);
        public delegate void SubmitFeedbackCompleted(object sender, SubmitFeedbackArgs e);
        public delegate void SubmitFeedbackError(object sender, SubmitFeedbackArgs e);

        //Events
        public event AuthenticateEmailCompleted OnAuthenticateEmailCompleted
        {
            // The explicit accessors route subscribers into the private fields so the class can
            // invoke them itself, while other classes can only add or remove handlers.
            add { _authenticateEmailCompleted += value; }
            remove { _authenticateEmailCompleted -= value; }
        }

        public event AuthenticateError OnAuthenticateError
        {
            add { _authenticateError += value; }
            remove { _authenticateError -= value; }
        }

        public event CreateVelvetraIdCompleted OnCreateVelvetraIdCompleted
        {
            add { _createVelvetraIdCompleted += value; }
            remove { _createVelvetraIdCompleted -= value; }
        }

        public event CreateVelvetraIdError OnCreateVelvetraIdError
        {
            add { _createVelvetraIdError += value; }
            remove { _createVelvetraIdError -= value; }
        }

        public event UpdateUserNameCompleted OnUpdateCompleted
        {
            add { _updateUserNameCompleted += value; }
            remove { _updateUserNameCompleted -= value; }
        }

        public event UpdateUserNameError OnUpdateUsernameError
        {
            add { _updateUserNameError += value; }
            remove { _updateUserNameError -= value; }
        }

        public event ResetPasswordCompleted OnResetPasswordCompleted
        {
            add { _resetPasswordCompleted += value; }
            remove { _resetPasswordCompleted -= value; }
        }

        public event ResetPasswordError OnResetPasswordError
        {
            add { _resetPasswordError += value; }
            remove { _resetPasswordError -= value; }
        }

        public event SubmitFeedbackCompleted OnSubmitFeedbackCompleted
        {
            add { _submitFeedbackCompleted += value; }
            remove { _submitFeedbackCompleted -= value; }
        }

        public event SubmitFeedbackError OnSubmitFeedbackError
        {
            add { _submitFeedbackError += value; }
            remove { _submitFeedbackError -= value; }
        }

        /// <summary>
        /// Null until a sign-in reply succeeds or LoadAuthFile restores a saved reply. Every
        /// authentication reply first resets it to null, and Logout clears it; ReAuthenticate does
        /// nothing while it is null.
        /// </summary>
        public VelvetraIDInfo CurrentUser { get; set; }
        /// <summary>
        /// Set true only when LoadAuthFile starts a re-authentication, and set false by the
        /// authentication reply handler; the authentication error handler leaves it unchanged.
        /// </summary>
        public bool IsAuthenticating { get; set; }

        /// <summary>
        /// Signs in by e-mail. The password is optional. Replies go to
        /// _networkManager_Authenticate_OnGetStringCompleted, which ignores any URL without
        /// "authenticate" in it.
        /// </summary>
        public void AuthenticateAsync(AuthenticateRequest request)
        {
            // The pair is added on every call and removed once by the matching reply or error, so
            // the subscription lives only while an authentication request is outstanding.
            ManagerHelper.Network.OnGetStringCompleted += new GetStringCompleted(_networkManager_Authenticate_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError += new GetStringError(_networkManager_OnGetStringError);
            Dictionary<String, String> pars = new Dictionary<String, String>();

            pars.Add("productKey", EvritroConstants.ProductKey);
            pars.Add("email", request.Email);
            pars.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
            pars.Add("deviceString", ManagerHelper.Hardware.ID);
            // Invariant culture keeps the decimal point fixed, so a latitude of -23.5 is sent as
            // "-23.5" and not "-23,5" on devices whose culture uses a comma separator.
            pars.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString(CultureInfo.InvariantCulture));
            pars.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString(CultureInfo.InvariantCulture));            
            pars.Add("clientVersion", EvritroConstants.ClientVersion);

            // A null or empty password omits the key altogether rather than sending an empty
            // value.
            if (!String.IsNullOrEmpty(request.Password))
            {
                pars.Add("password", request.Password);
            }

            // Every service URI is a template whose "{0}" is replaced by the services version
            // before the POST.
            ManagerHelper.Network.GetStringAsync(Constants.URI_ID_AUTHENTICATE.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", pars);
        }

        public void SubmitFeedbackAsync(SubmitFeedbackRequest request)
        {
            // A throw while building or sending the request, for instance from a null request, is
            // reported through OnSubmitFeedbackError with the exception message; if it happens
            // after the subscriptions below, they remain until a SubmitFeedback reply or error
            // arrives.
            try
            {
                // Either handler unsubscribes both on this request's reply or error.
                ManagerHelper.Network.OnGetStringCompleted += new GetStringCompleted(_networkManager_SubmitFeedback_OnGetStringCompleted);
                ManagerHelper.Network.OnGetStringError += new GetStringError(_networkManager_SubmitFeedback_OnGetStringError);
                Dictionary<String, String> pars = new Dictionary<String, String>();

                pars.Add("productKey", EvritroConstants.ProductKey);
                pars.Add("velvetraIdKey", request.VelvetraIDKey);
                pars.Add("authToken", request.AuthToken);
                pars.Add("name", request.UserName);
                pars.Add("email", request.UserEmail);
                pars.Add("text", request.Text);
                pars.Add("feedbackTypeCode", request.FeedbackTypeCode.ToString());
                pars.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
                pars.Add("deviceString", ManagerHelper.Hardware.ID);
                pars.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString(CultureInfo.InvariantCulture));
                pars.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                pars.Add("clientVersion", EvritroConstants.ClientVersion);

                ManagerHelper.Network.GetStringAsync(Constants.URI_FEEDBACK_SEND.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", pars);
            }
            catch (Exception e)
            {
                if (_submitFeedbackError != null)
                {
                    _submitFeedbackError(this, new SubmitFeedbackArgs { Message = e.Message });
                }
            }
        }

        /// <summary>
        /// Reached by every reply on the shared manager; only URLs containing "SubmitFeedback" are
        /// handled, matched case-sensitively, and other replies leave the subscription in place.
        /// </summary>
        private void _networkManager_SubmitFeedback_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("SubmitFeedback"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_SubmitFeedback_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_SubmitFeedback_OnGetStringError);
            // When nobody listens or the body is empty, the reply is dropped without raising
            // anything, but the handlers have already unsubscribed.
            if (_submitFeedbackCompleted != null && !String.IsNullOrEmpty(e.Value))
            {
                // The body must be a JSON object with an IdReturnCode key, read through the
                // dictionary indexer; a null Message becomes an empty string, so listeners never
                // receive null there.
                Dictionary<String, Object> json = (Dictionary<String, Object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);
                int IdReturnCode = Convert.ToInt32(json["IdReturnCode"]);
                string Message = json["Message"] == null ? String.Empty : json["Message"].ToString();

                _submitFeedbackCompleted(this, new SubmitFeedbackArgs { IdReturnCode = IdReturnCode, Message = Message });
            }
        }

        /// <summary>
        /// Error counterpart of the authentication handler, shared by AuthenticateAsync,
        /// ReAuthenticate and AuthenticateBroker; it removes the same pair that the completed
        /// handler removes.
        /// </summary>
        private void _networkManager_OnGetStringError(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("authenticate"))
                return;

            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_OnGetStringError);
            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_Authenticate_OnGetStringCompleted);

            if (_authenticateError != null)
            {
                // Message carries the network error text from e.Value; CurrentUser is left as it
                // was, unlike the completed path, which clears it.
                _authenticateError(this, new AuthenticateEmailResponseArgs { Message = e.Value });
            }
        }

        /// <summary>
        /// Uses the same URL filter as the feedback completed handler, so whichever of the two
        /// fires first ends the request's subscription.
        /// </summary>
        private void _networkManager_SubmitFeedback_OnGetStringError(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("SubmitFeedback"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_SubmitFeedback_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_SubmitFeedback_OnGetStringError);

            if (_submitFeedbackError != null)
            {
                _submitFeedbackError(this, new SubmitFeedbackArgs { Message = e.Value });
            } 
        }

        /// <summary>
        /// Creates an account from e-mail, password and username; unlike the sign-in calls it sends
        /// no device string, location or device type.
        /// </summary>
        public void CreateSimpleVelvetraIDAsync(CreateVelvetraIDRequest request)
        {
            ManagerHelper.Network.OnGetStringCompleted += new GetStringCompleted(_networkManager_CreateSimple_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError += new GetStringError(_networkManager_CreateSimple_OnGetStringError);
            Dictionary<String, String> pars = new Dictionary<String, String>();

            pars.Add("email", request.Email);
            pars.Add("password", request.Password);
            pars.Add("userName", request.Username);
            pars.Add("productKey", EvritroConstants.ProductKey);
            pars.Add("clientVersion", EvritroConstants.ClientVersion);

            ManagerHelper.Network.GetStringAsync(Constants.URI_ID_CREATE_SIMPLE.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", pars);

        }

        private void _networkManager_CreateSimple_OnGetStringError(object sender, GetStringArgs e)
        {
            // Url.Contains is ordinal and case-sensitive, so this filter and the completed
            // handler's must match the casing used in the request URL exactly.
            if (!e.Url.Contains("createsimple"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_CreateSimple_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_CreateSimple_OnGetStringError);

            if (_createVelvetraIdError != null)
            {
                _createVelvetraIdError(this, new CreateVelvetraIDArgs { Message = e.Value });
            }
        }

        /// <summary>
        /// Sends only the key and the new username; no product key, token or client version goes
        /// with it.
        /// </summary>
        public void UpdateUsernameAsync(UpdateUsernameRequest request)
        {
            ManagerHelper.Network.OnGetStringCompleted += new GetStringCompleted(_networkManager_UpdateUsername_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError += new GetStringError(_networkManager_UpdateUsername_OnGetStringError);
            Dictionary<String, String> pars = new Dictionary<String, String>();
            
            pars.Add("velvetraIdKey", request.VelvetraIDKey);
            pars.Add("userName", request.Username);

            ManagerHelper.Network.GetStringAsync(Constants.URI_ID_UPDATE_USERNAME.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", pars);
        }

        private void _networkManager_UpdateUsername_OnGetStringError(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("updateusername"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_UpdateUsername_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_UpdateUsername_OnGetStringError);

            if (_updateUserNameError != null)
            {
                _updateUserNameError(this, new UpdateUsernameArgs { Message = e.Value });
            }
        }

        /// <summary>
        /// Sends only the e-mail address; the reply arrives through
        /// _networkManager_ResetPass_OnGetStringCompleted, filtered on "resetpassword".
        /// </summary>
        public void ResetPasswordAsync(ResetPasswordRequest request)
        {
            ManagerHelper.Network.OnGetStringCompleted += new GetStringCompleted(_networkManager_ResetPass_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError += new GetStringError(_networkManager_ResetPass_OnGetStringError);
            Dictionary<String, String> pars = new Dictionary<String, String>();

            pars.Add("email", request.Email);

            ManagerHelper.Network.GetStringAsync(Constants.URI_ID_RESET_PASSWORD.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", pars);
        }

        private void _networkManager_ResetPass_OnGetStringError(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("resetpassword"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_ResetPass_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_ResetPass_OnGetStringError);
            if (_resetPasswordError != null)
            {
                _resetPasswordError(this, new ResetPasswordArgs { Message = e.Value });
            }
        }

        private void _networkManager_ResetPass_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("resetpassword"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_ResetPass_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_ResetPass_OnGetStringError);

            // Both handlers are removed before this check, so an empty body or a missing listener
            // ends the request without any event.
            if (_resetPasswordCompleted != null && !String.IsNullOrEmpty(e.Value))
            {
                Dictionary<String, Object> json = (Dictionary<String, Object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);
                int IdReturnCode = Convert.ToInt32(json["IdReturnCode"]);
                string Message = json["Message"] == null ? String.Empty : json["Message"].ToString();

                _resetPasswordCompleted(this, new ResetPasswordArgs { IdReturnCode = IdReturnCode, Message = Message });
            }
        }

        /// <summary>
        /// Follows the reset-password pattern: filter on the URL, drop both subscriptions, then
        /// parse IdReturnCode and Message only when someone listens and the body is non-empty.
        /// </summary>
        private void _networkManager_UpdateUsername_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("updateusername"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_UpdateUsername_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_UpdateUsername_OnGetStringError);

            if (_updateUserNameCompleted != null && !String.IsNullOrEmpty(e.Value))
            {
                Dictionary<String, Object> json = (Dictionary<String, Object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);
                int IdReturnCode = Convert.ToInt32(json["IdReturnCode"]);
                string Message = json["Message"] == null ? String.Empty : json["Message"].ToString();

                _updateUserNameCompleted(this, new UpdateUsernameArgs { IdReturnCode = IdReturnCode, Message = Message });
            }
        }

        /// <summary>
        /// Besides IdReturnCode and Message it reads VelvetraIdKey and AuthToken from the top level
        /// of the reply; it neither sets CurrentUser nor writes auth.evritro, so creating an
        /// account does not sign the user in here.
        /// </summary>
        private void _networkManager_CreateSimple_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            if (!e.Url.Contains("createsimple"))
                return;

            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_CreateSimple_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_CreateSimple_OnGetStringError);

            if (_createVelvetraIdCompleted != null && !String.IsNullOrEmpty(e.Value))
            {
                Dictionary<String, Object> json = (Dictionary<String, Object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);
                int IdReturnCode = Convert.ToInt32(json["IdReturnCode"]);
                string Message = json["Message"] == null ? String.Empty : json["Message"].ToString();
                string VelvetraIdKey = json["VelvetraIdKey"] == null ? String.Empty : json["VelvetraIdKey"].ToString();
                string AuthToken = json["AuthToken"] == null ? String.Empty : json["AuthToken"].ToString();

                _createVelvetraIdCompleted(this, new CreateVelvetraIDArgs { IdReturnCode = IdReturnCode, Message = Message, VelvetraIdKey = VelvetraIdKey, AuthToken = AuthToken });
            }
        }

        /// <summary>
        /// Subscribes before starting the load so the completion cannot be missed; if LoadAsync
        /// throws synchronously, the saved file is deleted and the handler stays subscribed.
        /// </summary>
        public void LoadAuthFile()
        {
            try
            {
                ManagerHelper.File.OnLoadFileCompleted += new LoadFileCompleted(File_OnLoadFileCompleted);
                ManagerHelper.File.LoadAsync("auth.evritro");
            }
            catch
            {
                ManagerHelper.File.DeleteFile("auth.evritro");
            }
        }

        /// <summary>
        /// Ignores completions for other file names and keeps its subscription until auth.evritro
        /// is reported.
        /// </summary>
        private void File_OnLoadFileCompleted(object sender, LoadFileArgs e)
        {
            if (e.FileName == "auth.evritro")
            {
                ManagerHelper.File.OnLoadFileCompleted -= new LoadFileCompleted(File_OnLoadFileCompleted);

                // A missing or empty file is reported through OnAuthenticateEmailCompleted with
                // Message "Fail" and no VelvetraIDInfo, so listeners get a not-signed-in result
                // rather than silence.
                if (e.FileStream != null && e.FileStream.Length > 0)
                {
                    string Json = String.Empty;

                    try
                    {
                        // Reverses the save in the authentication handler: the file holds the
                        // encrypted reply as UTF-8 bytes, so the bytes are decoded to text and
                        // then decrypted.
                        Json = ManagerHelper.Cryptography.DecryptString(Encoding.UTF8.GetString(e.FileStream, 0, e.FileStream.Length));
                    }
                    catch
                    {
                        // Contents that fail to decrypt delete the file and return without raising
                        // any event.
                        ManagerHelper.File.DeleteFile("auth.evritro");
                        return;
                    }

                    // An empty decrypted result returns without an event and keeps the file.
                    if (String.IsNullOrEmpty(Json))
                    {
                        return;
                    }

                    // The decrypted text is the whole authentication reply saved on a successful
                    // sign-in, so it has the same layout: VelvetraIdKey at the top and the user
                    // fields inside VelvetraIdInfo, each null mapped to an empty string.
                    Dictionary<String, Object> json = (Dictionary<String, Object>)ManagerHelper.Serialization.JsonDeserialize(Json);
                    string VelvetraIdKey = json["VelvetraIdKey"] == null ? String.Empty : json["VelvetraIdKey"].ToString();
                    Dictionary<String, Object> idInfo = (Dictionary<String, Object>)json["VelvetraIdInfo"];
                    string Email = idInfo["Email"] == null ? String.Empty : idInfo["Email"].ToString();
                    string Name = idInfo["Name"] == null ? String.Empty : idInfo["Name"].ToString();
                    string UserName = idInfo["UserName"] == null ? String.Empty : idInfo["UserName"].ToString();
                    string FacebookId = idInfo["FacebookId"] == null ? String.Empty : idInfo["FacebookId"].ToString();
                    string BirthDate = idInfo["BirthDate"] == null ? String.Empty : idInfo["BirthDate"].ToString();
                    string Gender = idInfo["Gender"] == null ? String.Empty : idInfo["Gender"].ToString();
                    string Phone = idInfo["Phone"] == null ? String.Empty : idInfo["Phone"].ToString();
                    string ZipCode = idInfo["ZipCode"] == null ? String.Empty : idInfo["ZipCode"].ToString();
                    string Address = idInfo["Address"] == null ? String.Empty : idInfo["Address"].ToString();
                    string AddressNumber = idInfo["AddressNumber"] == null ? String.Empty : idInfo["AddressNumber"].ToString();
                    string Neighborhood = idInfo["Neighborhood"] == null ? String.Empty : idInfo["Neighborhood"].ToString();
                    string State = idInfo["State"] == null ? String.Empty : idInfo["State"].ToString();
                    string City = idInfo["City"] == null ? String.Empty : idInfo["City"].ToString();
                    string AuthToken = idInfo["AuthToken"] == null ? String.Empty : idInfo["AuthToken"].ToString();

                    // The user is restored from local data alone, before any server check; no
                    // event is raised on this path.
                    CurrentUser = new VelvetraIDInfo
                        {
                            VelvetraIDKey = VelvetraIdKey,
                            Address = Address,
                            AddressNumber = AddressNumber,
                            AuthToken = AuthToken,
                            City = City,
                            Email = Email,
                            FacebookId = FacebookId,
                            Gender = Gender,
                            Name = Name,
                            Neighborhood = Neighborhood,
                            Phone = Phone,
                            State = State,
                            UserName = UserName,
                            ZipCode = ZipCode
                        };

                    // On device type code 1 the restored user is kept as is; any other code marks
                    // IsAuthenticating and re-authenticates with the stored key and token, whose
                    // reply goes through the shared authentication handler.
                    if(EvritroConstants.DeviceTypeCode != 1)
                    {
                        IsAuthenticating = true;
                        ReAuthenticate();
                    }
                }
                else
                {
                    if (_authenticateEmailCompleted != null)
                    {
                        _authenticateEmailCompleted(this,
                            new AuthenticateEmailResponseArgs
                            {
                                Message = "Fail"                                
                            });
                    }
                }
            }
        }

        /// <summary>
        /// Reports usage through the caller's manager rather than ManagerHelper.Network. The static
        /// flag is set only when the reply arrives, so calls made before then each send again; once
        /// it is set, calls do nothing. Any exception is swallowed and nothing is raised.
        /// </summary>
        public void ReportProductUsage(INetworkManager manager)
        {
            if (!VelvetraIDManager.HasReportedUsage)
            {
            try
            {
                    string VelvetraIDKey = String.Empty;
                    // Reads the user through ManagerHelper.VelvetraID rather than this instance.
                    // With no user, the key is sent empty.
                    if (ManagerHelper.VelvetraID.CurrentUser != null)
                    {
                        VelvetraIDKey = ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey;
                    }

                Dictionary<String, String> pars = new Dictionary<String, String>();

                    pars.Add("productKey", EvritroConstants.ProductKey);
                    pars.Add("clientVersion", EvritroConstants.ClientVersion);
                    pars.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
                    pars.Add("deviceString", ManagerHelper.Hardware.ID);
                    pars.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString(CultureInfo.InvariantCulture));
                    pars.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                    pars.Add("velvetraIDKey", VelvetraIDKey);
                    // The count comes from the TOTALUSES configuration entry and is sent as
                    // stored.
                    pars.Add("count", ManagerHelper.Configuration.GetValue("TOTALUSES").Value);

                    // The showInfo key is added only when ProductHasInfo is set; otherwise the key
                    // is absent rather than "false".
                    if (EvritroConstants.ProductHasInfo)
                {
                        pars.Add("showInfo", "true");
                    }                
                    // Stored before the request starts, so even an early reply finds _manager set in
                    // the handler.
                    _manager = manager;
                manager.OnGetStringCompleted += new GetStringCompleted(newNetworkManager_OnGetStringCompleted);

                // Concatenating with an empty string gives the version's string form, the same
                // value the other requests get through ToString.
                string url = Constants.URI_PRODUCT_USAGELOG.Replace("{0}", EvritroConstants.VelvetraServicesVersion + "");
                    manager.GetStringAsync(url, "POST", pars);
            }
            catch
            { 
            }
        }
        }

        /// <summary>
        /// Has no URL filter: the first reply delivered on _manager is taken as the usage reply,
        /// and the handler removes itself before reading it.
        /// </summary>
        void newNetworkManager_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            _manager.OnGetStringCompleted -= new GetStringCompleted(newNetworkManager_OnGetStringCompleted);

            if (!String.IsNullOrEmpty(e.Value))
            {
                // The flag is set for any non-empty body, before ReturnCode is checked, so a
                // non-zero code still stops further reports.
                VelvetraIDManager.HasReportedUsage = true;
                Dictionary<String, Object> json = (Dictionary<String, Object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);
                // Only ReturnCode 0 fills Providers; any other value leaves the list untouched.
                int ReturnCode = Convert.ToInt32(json["ReturnCode"]);

                if (ReturnCode == 0)
                {
                    // Providers must be a list of JSON objects, and each object needs every key
                    // read below; the reply's IsNative value fills AllowsNative.
                    List<Dictionary<String, Object>> providers = (List<Dictionary<String, Object>>)json["Providers"];

                    foreach(Dictionary<string, object> provider in providers)
                    {
                        VelvetraIDProvider evritroProvider = new VelvetraIDProvider();

                        evritroProvider.ProviderURL = provider["ProviderURL"].ToString();
                        evritroProvider.AllowsNative = Convert.ToBoolean(provider["IsNative"]);
                        evritroProvider.AuthProviderTypeCode = Convert.ToInt32(provider["AuthProviderTypeCode"]);
                        evritroProvider.ButtonImageURL = provider["ButtonImageURL"].ToString();
                        evritroProvider.ClientKey = provider["ClientKey"].ToString();                        
                        evritroProvider.ReturnURL = provider["ReturnURL"].ToString();
                        evritroProvider.Scope = provider["Scope"].ToString();
                        evritroProvider.SecretKey = provider["SecretKey"].ToString();

                        Providers.Add(evritroProvider);
                    }
                }
            }
        }

        /// <summary>
        /// Signs in again with the saved key and token instead of an e-mail; it does nothing while
        /// CurrentUser is null, and its reply runs through the same handler pair as
        /// AuthenticateAsync.
        /// </summary>
        public void ReAuthenticate()
        {
            if (CurrentUser != null)
            {
                ManagerHelper.Network.OnGetStringCompleted += new GetStringCompleted(_networkManager_Authenticate_OnGetStringCompleted);
                ManagerHelper.Network.OnGetStringError += new GetStringError(_networkManager_OnGetStringError);
                Dictionary<String, String> pars = new Dictionary<String, String>();

                pars.Add("productKey", EvritroConstants.ProductKey);
                pars.Add("velvetraIdKey", CurrentUser.VelvetraIDKey);
                pars.Add("authToken", CurrentUser.AuthToken);
                pars.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
                pars.Add("deviceString", ManagerHelper.Hardware.ID);
                pars.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString(CultureInfo.InvariantCulture));
                pars.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString(CultureInfo.InvariantCulture));
                pars.Add("clientVersion", EvritroConstants.ClientVersion);

                ManagerHelper.Network.GetStringAsync(Constants.URI_ID_REAUTH.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", pars);
            }
        }

        /// <summary>
        /// Deletes the saved reply so LoadAuthFile cannot restore this user, then clears
        /// CurrentUser; Providers and HasReportedUsage are left as they are.
        /// </summary>
        public void Logout()
        {            
            ManagerHelper.File.DeleteFile("auth.evritro");
            CurrentUser = null;
        }

        /// <summary>
        /// Handles replies for all three sign-in calls and is the only place CurrentUser is set
        /// from a server reply.
        /// </summary>
        private void _networkManager_Authenticate_OnGetStringCompleted(object sender, GetStringArgs e)
        {
            // Every request on the shared manager reaches this handler. Replies whose URL lacks
            // "authenticate" are skipped and the subscriptions are kept. Every authentication URI
            // (authenticate, reauthenticate, authenticatebroker) contains that word.
            if (!e.Url.Contains("authenticate"))
                return;

            // The user is cleared before parsing, so a failed sign-in, or a reply that fails to
            // parse, leaves nobody signed in.
            CurrentUser = null;
            ManagerHelper.Network.OnGetStringCompleted -= new GetStringCompleted(_networkManager_Authenticate_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError -= new GetStringError(_networkManager_OnGetStringError);
            // The body must be a JSON object with IdReturnCode and ProductRequirePassword keys;
            // VelvetraIdKey and Message may be null and then become empty strings.
            Dictionary<String, Object> json = (Dictionary<String, Object>)ManagerHelper.Serialization.JsonDeserialize(e.Value);
            int IdReturnCode = Convert.ToInt32(json["IdReturnCode"]);
            string Message = json["Message"] == null ? String.Empty : json["Message"].ToString();
            string VelvetraIdKey = json["VelvetraIdKey"] == null ? String.Empty : json["VelvetraIdKey"].ToString();
            // Stays null unless the reply succeeds; only the success branch assigns it.
            string AuthToken = null;
            // Going through ToString lets Convert.ToBoolean accept either a JSON boolean or its
            // text, so a boolean true becomes "True" and then true.
            bool IsProductRequirePassword = Convert.ToBoolean(json["ProductRequirePassword"].ToString());

            // AuthExpiration is always DateTime.MinValue, and VelvetraIDInfo is filled only in the
            // success branch.
            AuthenticateEmailResponseArgs args = new AuthenticateEmailResponseArgs
                                                     {
                                                         IdReturnCode = IdReturnCode,
                                                         Message = Message,
                                                         VelvetraIdKey = VelvetraIdKey,
                                                         AuthExpiration = DateTime.MinValue,
                                                         IsProductRequiredPassword = IsProductRequirePassword
                                                     };

            // Code 0 means success: the raw reply is encrypted and saved to auth.evritro before
            // the user fields are read, so LoadAuthFile can rebuild the same user later.
            if (IdReturnCode == 0)
            {
                ManagerHelper.File.SaveAsync("auth.evritro", Encoding.UTF8.GetBytes(ManagerHelper.Cryptography.EncryptString(e.Value)));
                Dictionary<String, Object> idInfo = (Dictionary<String, Object>)json["VelvetraIdInfo"];
                string Email = idInfo["Email"] == null ? String.Empty : idInfo["Email"].ToString();
                string Name = idInfo["Name"] == null ? String.Empty : idInfo["Name"].ToString();
                string UserName = idInfo["UserName"] == null ? String.Empty : idInfo["UserName"].ToString();
                string FacebookId = idInfo["FacebookId"] == null ? String.Empty : idInfo["FacebookId"].ToString();
                string BirthDate = idInfo["BirthDate"] == null ? String.Empty : idInfo["BirthDate"].ToString();
                string Gender = idInfo["Gender"] == null ? String.Empty : idInfo["Gender"].ToString();
                string Phone = idInfo["Phone"] == null ? String.Empty : idInfo["Phone"].ToString();
                string ZipCode = idInfo["ZipCode"] == null ? String.Empty : idInfo["ZipCode"].ToString();
                string Address = idInfo["Address"] == null ? String.Empty : idInfo["Address"].ToString();
                string AddressNumber = idInfo["AddressNumber"] == null ? String.Empty : idInfo["AddressNumber"].ToString();
                string Neighborhood = idInfo["Neighborhood"] == null ? String.Empty : idInfo["Neighborhood"].ToString();
                string State = idInfo["State"] == null ? String.Empty : idInfo["State"].ToString();
                string City = idInfo["City"] == null ? String.Empty : idInfo["City"].ToString();
                // The token comes from inside VelvetraIdInfo, not from the top level of the reply.
                AuthToken = idInfo["AuthToken"] == null ? String.Empty : idInfo["AuthToken"].ToString();

                args.VelvetraIDInfo = new VelvetraIDInfo
                                        {
                                            VelvetraIDKey = VelvetraIdKey,
                                            Address = Address,
                                            AddressNumber = AddressNumber,
                                            AuthToken = AuthToken,
                                            City = City,
                                            Email = Email,
                                            FacebookId = FacebookId,
                                            Gender = Gender,
                                            Name = Name,
                                            Neighborhood = Neighborhood,
                                            Phone = Phone,
                                            State = State,
                                            UserName = UserName,
                                            ZipCode = ZipCode
                                        };

                CurrentUser = args.VelvetraIDInfo;
            }
            else
            { //Se a resposta do servidor nao for Ok, o arquivo do velvetraId nao deve existir
                ManagerHelper.File.DeleteFile("auth.evritro");
            }
            // Cleared for success and failure alike before listeners run, so a listener sees false
            // and may start another sign-in.
            IsAuthenticating = false;
            if (_authenticateEmailCompleted != null)
            {
                _authenticateEmailCompleted(this, args);
            }
        }

        /// <summary>
        /// Signs in with an access token from an external provider plus its type code; the reply
        /// takes the same path as e-mail sign-in, including the save to auth.evritro on success.
        /// </summary>
        public void AuthenticateBroker(string accesstoken, int authProviderTypeCode)
        {
            ManagerHelper.Network.OnGetStringCompleted += new GetStringCompleted(_networkManager_Authenticate_OnGetStringCompleted);
            ManagerHelper.Network.OnGetStringError += new GetStringError(_networkManager_OnGetStringError);
            Dictionary<String, String> pars = new Dictionary<String, String>();

            pars.Add("productKey", EvritroConstants.ProductKey);
            pars.Add("accessToken", accesstoken);
            pars.Add("deviceTypeCode", EvritroConstants.DeviceTypeCode.ToString());
            pars.Add("deviceString", ManagerHelper.Hardware.ID);
            pars.Add("latitude", ManagerHelper.Geolocation.Position.Latitude.ToString(CultureInfo.InvariantCulture));
            pars.Add("longitude", ManagerHelper.Geolocation.Position.Longitude.ToString(CultureInfo.InvariantCulture));
            pars.Add("clientVersion", EvritroConstants.ClientVersion);
            pars.Add("authProviderTypeCode", authProviderTypeCode.ToString());

            ManagerHelper.Network.GetStringAsync(Constants.URI_ID_AUTHENTICATE_BROKER.Replace("{0}", EvritroConstants.VelvetraServicesVersion.ToString()), "POST", pars);
        }
       }
}
