// Stand-in for the company's online-services server, the one the Velvetra library addresses
// through src/Velvetra/Device/Engine/Constants.cs (sign-in, accounts, feedback, usage report,
// pre-auth tokens, score, ads, pay). A plain in-memory HTTP server on 127.0.0.1: form-urlencoded
// POST in, JSON out with the fields the library reads. Paths match "/v{any version}/...".
// Pay confirmations answer unpaid. A pre-auth token's page (/preauth, token, email and password)
// signs that account in on it.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace Services
{
    public class ServicesServer
    {
        // Return codes: 0 is success (IdReturnCode.RC_SUCCESS); the others are this server's own.
        public const int Success = 0, NotFound = 1, WrongPassword = 2, AlreadyExists = 3,
            NotAuthorized = 4, MissingField = 5, Pending = 6, NotPaid = 7;
        public const int FacebookProvider = 1;

        public class Account
        {
            public string Key, Email, Password, UserName, Name, FacebookId, AuthToken;
        }

        public class Order
        {
            public string Key, AccountKey, ProductItem, SignedRequest;
            public int Amount, PayTypeCode;
        }

        public string BaseUrl { get; private set; }

        // What the server holds; public so a test can look.
        public readonly List<Account> Accounts = new List<Account>();
        public readonly List<Order> Orders = new List<Order>();
        public readonly List<Dictionary<string, string>> Feedback = new List<Dictionary<string, string>>();
        public readonly List<Dictionary<string, string>> AdRequests = new List<Dictionary<string, string>>();
        public readonly List<string> PasswordResets = new List<string>();
        /// <summary>Last use count reported per device string.</summary>
        public readonly Dictionary<string, int> Usage = new Dictionary<string, int>();

        private readonly Dictionary<string, Account> _brokerAccounts = new Dictionary<string, Account>();
        // best score per (product, account)
        private readonly Dictionary<string, Dictionary<string, int[]>> _scores = new Dictionary<string, Dictionary<string, int[]>>();
        // pre-auth token -> account key (null while pending)
        private readonly Dictionary<string, string> _preAuth = new Dictionary<string, string>();
        private readonly object _lock = new object();
        private HttpListener _listener;
        private static readonly Regex ApiPath = new Regex(@"^/v(\d+)/(.+?)/?$");
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public void Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port;
                if (p == 0)
                {
                    var probe = new TcpListener(IPAddress.Loopback, 0);
                    probe.Start();
                    p = ((IPEndPoint)probe.LocalEndpoint).Port;
                    probe.Stop();
                }
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { listener.Start(); }
                catch (HttpListenerException) when (port == 0 && attempt < 5) { listener.Close(); continue; }
                _listener = listener;
                BaseUrl = "http://127.0.0.1:" + p;
                break;
            }
            Task.Run(Loop);
        }

        private async Task Loop()
        {
            var listener = _listener;
            while (listener != null && listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            int status = 200;
            string body, type = "application/json";
            try
            {
                NameValueCollection form = HttpUtility.ParseQueryString(context.Request.Url.Query);
                if (context.Request.HasEntityBody)
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                string path = context.Request.Url.AbsolutePath;
                Match api = ApiPath.Match(path);
                object reply = null;
                lock (_lock)
                {
                    if (api.Success)
                        reply = Api(api.Groups[2].Value.ToLowerInvariant(), api.Groups[1].Value, form);
                    else if (path.StartsWith("/pay/") && Orders.Any(o => o.Key == path.Substring(5)))
                        reply = BaseUrl + path + "/done?paid=false";
                    else if (path == "/preauth")
                        reply = PreAuthPage(form);
                }
                if (reply == null)
                {
                    status = 404;
                    body = "{\"Message\":\"Not found\"}";
                }
                else if (reply is string)
                {
                    body = (string)reply;
                    type = "text/plain";
                }
                else
                    body = JsonSerializer.Serialize(reply, JsonOptions);
            }
            catch (Exception ex)
            {
                status = 500;
                body = JsonSerializer.Serialize(new Dictionary<string, object> { { "Message", ex.Message } });
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.ContentType = type + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private object Api(string route, string version, NameValueCollection f)
        {
            switch (route)
            {
                case "smyowlid/createsimple": return CreateSimple(f);
                case "smyowlid/authenticate": return Authenticate(f);
                case "smyowlid/authenticatebroker": return AuthenticateBroker(f);
                case "smyowlid/reauthenticate": return ReAuthenticate(f);
                case "smyowlid/updateusername": return UpdateUsername(f);
                case "smyowlid/resetpassword": return ResetPassword(f);
                case "velvetraid/submitfeedback": return SubmitFeedback(f);
                case "product/setusagetoproduct": return SetUsage(f);
                case "velvetraid/getpreauthtoken": return GetPreAuthToken(version);
                case "velvetraid/getpreauthstatus": return GetPreAuthStatus(f, version);
                case "smyowlscore/sendscore": return SendScore(f);
                case "smyowlscore/getranking": return GetRanking(f);
                case "smyowlads/getad": return GetAd(f);
                case "smypay/createorder": return CreateOrder(f);
                case "smypay/confirmorder": return ConfirmOrder(f);
            }
            return null;
        }

        // ---- accounts and sign-in ----

        private static Dictionary<string, object> Reply(string codeName, int code, string message)
        {
            return new Dictionary<string, object> { { codeName, code }, { "Message", message } };
        }

        private Account FindByEmail(string email)
        {
            return Accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
        }

        private Account FindSignedIn(NameValueCollection f)
        {
            string key = f["velvetraIdKey"];
            return Accounts.FirstOrDefault(a => a.Key == key && a.AuthToken == f["authToken"] && !string.IsNullOrEmpty(key));
        }

        private Account NewAccount(string email, string password, string userName)
        {
            var account = new Account
            {
                Key = Guid.NewGuid().ToString("N"), AuthToken = Guid.NewGuid().ToString("N"),
                Email = email, Password = password, UserName = userName, Name = userName
            };
            Accounts.Add(account);
            return account;
        }

        private object CreateSimple(NameValueCollection f)
        {
            if (string.IsNullOrEmpty(f["email"]) || string.IsNullOrEmpty(f["password"]))
                return Created(MissingField, "E-mail and password are required", null);
            if (FindByEmail(f["email"]) != null)
                return Created(AlreadyExists, "E-mail already registered", null);
            return Created(Success, "Account created", NewAccount(f["email"], f["password"], f["userName"]));
        }

        /// <summary>The library reads both keys of every createsimple reply, also on failure.</summary>
        private static Dictionary<string, object> Created(int code, string message, Account account)
        {
            var reply = Reply("IdReturnCode", code, message);
            reply["VelvetraIdKey"] = account == null ? null : account.Key;
            reply["AuthToken"] = account == null ? null : account.AuthToken;
            return reply;
        }

        /// <summary>The sign-in reply (also what the library saves to auth.evritro).</summary>
        private static Dictionary<string, object> SignIn(int code, string message, Account account)
        {
            var reply = Reply("IdReturnCode", code, message);
            reply["VelvetraIdKey"] = account == null ? null : account.Key;
            reply["ProductRequirePassword"] = true;
            reply["VelvetraIdInfo"] = Info(account);
            return reply;
        }

        private static Dictionary<string, object> Info(Account a)
        {
            var info = new Dictionary<string, object>();
            foreach (string field in new[] { "Email", "Name", "UserName", "FacebookId", "BirthDate", "Gender", "Phone", "ZipCode",
                "Address", "AddressNumber", "Neighborhood", "State", "City", "AuthToken", "Picture" })
                info[field] = null;
            if (a != null)
            {
                info["Email"] = a.Email;
                info["Name"] = a.Name;
                info["UserName"] = a.UserName;
                info["FacebookId"] = a.FacebookId;
                info["AuthToken"] = a.AuthToken;
            }
            return info;
        }

        private object Authenticate(NameValueCollection f)
        {
            Account account = FindByEmail(f["email"]);
            if (account == null)
                return SignIn(NotFound, "Account not found", null);
            if (string.IsNullOrEmpty(f["password"]))
                return SignIn(MissingField, "Password required", null);
            if (account.Password != f["password"])
                return SignIn(WrongPassword, "Wrong password", null);
            return SignIn(Success, "OK", account);
        }

        /// <summary>
        /// A provider's access token signs in the account linked to it; the first sign-in with a
        /// token creates that account (no e-mail or password).
        /// </summary>
        private object AuthenticateBroker(NameValueCollection f)
        {
            string token = f["accessToken"];
            if (string.IsNullOrEmpty(token) || f["authProviderTypeCode"] != FacebookProvider.ToString())
                return SignIn(NotAuthorized, "Unknown provider or token", null);
            Account account;
            if (!_brokerAccounts.TryGetValue(token, out account))
            {
                account = NewAccount(null, null, "Player" + (Accounts.Count + 1));
                account.FacebookId = "fb" + account.Key.Substring(0, 12);
                _brokerAccounts[token] = account;
            }
            return SignIn(Success, "OK", account);
        }

        private object ReAuthenticate(NameValueCollection f)
        {
            Account account = FindSignedIn(f);
            return account == null ? SignIn(NotAuthorized, "Invalid key or token", null) : SignIn(Success, "OK", account);
        }

        private object UpdateUsername(NameValueCollection f)
        {
            Account account = Accounts.FirstOrDefault(a => a.Key == f["velvetraIdKey"]);
            if (account == null)
                return Reply("IdReturnCode", NotFound, "Account not found");
            if (string.IsNullOrEmpty(f["userName"]))
                return Reply("IdReturnCode", MissingField, "User name required");
            account.UserName = f["userName"];
            return Reply("IdReturnCode", Success, "User name updated");
        }

        /// <summary>Records the request (the real server mails a reset link).</summary>
        private object ResetPassword(NameValueCollection f)
        {
            Account account = FindByEmail(f["email"]);
            if (account == null)
                return Reply("IdReturnCode", NotFound, "Account not found");
            PasswordResets.Add(account.Email);
            return Reply("IdReturnCode", Success, "Reset e-mail sent");
        }

        private object SubmitFeedback(NameValueCollection f)
        {
            if (string.IsNullOrEmpty(f["text"]))
                return Reply("IdReturnCode", MissingField, "Text required");
            Feedback.Add(ToDictionary(f));
            return Reply("IdReturnCode", Success, "Feedback received");
        }

        /// <summary>Stores the reported use count and answers the product's one sign-in provider.</summary>
        private object SetUsage(NameValueCollection f)
        {
            int count;
            if (!int.TryParse(f["count"], out count))
                return Reply("ReturnCode", MissingField, "Count required");
            Usage[f["deviceString"] ?? string.Empty] = count;
            var provider = new Dictionary<string, object>
            {
                { "AuthProviderTypeCode", FacebookProvider }, { "IsNative", true },
                { "ProviderURL", "https://www.facebook.com/dialog/oauth" }, { "ReturnURL", BaseUrl + "/broker/return" },
                { "ButtonImageURL", string.Empty }, { "ClientKey", "local-client" }, { "SecretKey", "local-secret" },
                { "Scope", "email" }
            };
            var reply = Reply("ReturnCode", Success, "OK");
            reply["Providers"] = new List<Dictionary<string, object>> { provider };
            return reply;
        }

        // ---- pre-auth tokens: pending until an account signs in on the token's page ----

        private object GetPreAuthToken(string version)
        {
            string token = Guid.NewGuid().ToString("N");
            _preAuth[token] = null;
            var reply = Reply("IdReturnCode", Success, "OK");
            reply["PreAuthToken"] = token;
            reply["ServicesVersion"] = version;
            reply["URL"] = BaseUrl + "/preauth?token=" + token;
            return reply;
        }

        private object GetPreAuthStatus(NameValueCollection f, string version)
        {
            string token = f["preAuthToken"] ?? string.Empty, key;
            Account account = null;
            int code = Success;
            if (!_preAuth.TryGetValue(token, out key))
                code = NotFound;
            else if (key == null)
                code = Pending;
            else
                account = Accounts.First(a => a.Key == key);
            var reply = SignIn(code, code == Success ? "OK" : code == Pending ? "Pending" : "Unknown token", account);
            reply["PreAuthToken"] = token;
            reply["ServicesVersion"] = version;
            reply["URL"] = BaseUrl + "/preauth?token=" + token;
            return reply;
        }

        /// <summary>The token's page: signs the account in on the token and says whether it did.</summary>
        private string PreAuthPage(NameValueCollection f)
        {
            string token = f["token"];
            Account account = FindByEmail(f["email"]);
            if (token == null || !_preAuth.ContainsKey(token) || account == null || account.Password != f["password"])
                return "Not signed in: unknown token, e-mail or password";
            _preAuth[token] = account.Key;
            return "Signed in";
        }

        // ---- score ----

        private object SendScore(NameValueCollection f)
        {
            Account account = FindSignedIn(f);
            int score;
            if (account == null || !int.TryParse(f["score"], out score))
                return Ranking(account == null ? NotAuthorized : MissingField, f["productKey"], null);
            string product = f["productKey"] ?? string.Empty;
            if (!_scores.ContainsKey(product))
                _scores[product] = new Dictionary<string, int[]>();
            int[] best;
            int deviceTypeCode;
            int.TryParse(f["deviceTypeCode"], out deviceTypeCode);
            if (!_scores[product].TryGetValue(account.Key, out best) || score > best[0])
                _scores[product][account.Key] = new[] { score, deviceTypeCode };
            return Ranking(Success, product, null);
        }

        /// <summary>With a player's key, only that player's place (the server knows no friends).</summary>
        private object GetRanking(NameValueCollection f)
        {
            return Ranking(Success, f["productKey"], f["velvetraIdKey"]);
        }

        private Dictionary<string, object> Ranking(int code, string product, string onlyKey)
        {
            var items = new List<Dictionary<string, object>>();
            Dictionary<string, int[]> scores;
            if (code == Success && _scores.TryGetValue(product ?? string.Empty, out scores))
            {
                int position = 0;
                foreach (var entry in scores.OrderByDescending(s => s.Value[0]))
                {
                    position++;
                    if (!string.IsNullOrEmpty(onlyKey) && entry.Key != onlyKey)
                        continue;
                    Account account = Accounts.First(a => a.Key == entry.Key);
                    items.Add(new Dictionary<string, object>
                    {
                        { "Position", position }, { "VelvetraIdKey", account.Key }, { "Username", account.UserName },
                        { "Score", entry.Value[0] }, { "DeviceTypeCode", entry.Value[1] }, { "CountryCode", null }
                    });
                }
            }
            var reply = Reply("ScoreReturnCode", code, code == Success ? "OK" : "Score not accepted");
            reply["ScoreItems"] = items;
            return reply;
        }

        // ---- ads: every request is recorded and answered with the house ad ----

        private object GetAd(NameValueCollection f)
        {
            AdRequests.Add(ToDictionary(f));
            var reply = Reply("AdReturnCode", Success, "OK");
            reply["AdSource"] = 0;
            reply["PubId"] = "ad" + AdRequests.Count;
            reply["ImageUrl"] = string.Empty;
            reply["AdTargetType"] = 0;
            reply["TargetKey"] = f["productKey"];
            return reply;
        }

        // ---- pay ----

        private object CreateOrder(NameValueCollection f)
        {
            Account account = FindSignedIn(f);
            int amount, payType;
            if (account == null || !int.TryParse(f["amount"], out amount) || !int.TryParse(f["evritroPayTypeCode"], out payType))
            {
                var refused = Reply("ReturnCode", account == null ? NotAuthorized : MissingField, "Order refused");
                refused["EvritroPayOrderKey"] = null;
                return refused;
            }
            var order = new Order
            {
                Key = Guid.NewGuid().ToString("N"), AccountKey = account.Key, Amount = amount, PayTypeCode = payType,
                ProductItem = f["productItem"]
            };
            Orders.Add(order);
            var reply = Reply("ReturnCode", Success, "Order created");
            reply["EvritroPayOrderKey"] = order.Key;
            return reply;
        }

        private object ConfirmOrder(NameValueCollection f)
        {
            Account account = FindSignedIn(f);
            Order order = Orders.FirstOrDefault(o => o.Key == f["orderKey"]);
            if (account == null || order == null || order.AccountKey != account.Key)
                return Reply("ReturnCode", account == null ? NotAuthorized : NotFound, "Unknown order");
            order.SignedRequest = f["signedRequest"];
            return Reply("ReturnCode", NotPaid, "Not paid");
        }

        private static Dictionary<string, string> ToDictionary(NameValueCollection f)
        {
            return f.AllKeys.Where(k => k != null).ToDictionary(k => k, k => f[k]);
        }
    }
}
