/*
 * Exercises the device library's managers against the local test services server and the local
 * disk. The areas covered are sign-in, accounts, usage reporting, pre-auth tokens, scores, ads,
 * payments, configuration, files, downloads and device information. Each test starts the library
 * through StartLibrary, makes requests through ManagerHelper, steps the engine until the reply
 * event fires, and then checks both the event data and what Server recorded. EngineHost.Reset
 * followed by another StartLibrary stands for a relaunch, so files and counts saved by the first
 * start must survive into the second. Offline sends only the calls made inside it to the default
 * address, which lets one test mix failing and succeeding requests and check that each failure
 * reaches only its own events.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Services;
using UnityEngine;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.Configuration;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Network;
using Velvetra.Device.Engine.Services;
using Velvetra.Device.Engine.Unity;
using Velvetra.Device.Engine.Unity.IO;
using Velvetra.Device.Engine.Unity.Location;
using Velvetra.Device.Engine.Unity.Network;
using Xunit;

public class LibraryTests : GameTest
{
    /// <summary>The persistent start object; a new process reports its use again.</summary>
    internal static VelvetraStart StartLibrary()
    {
        // HasReportedUsage is static and would stay true after EngineHost.Reset. Clearing it lets
        // a second start post usage again, which is why S4 counts 1 and then 2.
        VelvetraIDManager.HasReportedUsage = false;
        return new GameObject("Velvetra").AddComponent<VelvetraStart>();
    }

    internal static ServicesServer.Account NewAccount(string name = "Ana")
    {
        // Every field except the password is built from a fresh GUID, so accounts never collide
        // even though Server keeps all of them. The account is only registered, not signed in.
        var account = new ServicesServer.Account
        {
            Key = Guid.NewGuid().ToString("N"), AuthToken = Guid.NewGuid().ToString("N"),
            Email = Guid.NewGuid().ToString("N") + "@example.com", Password = "secret", UserName = name, Name = name
        };
        Server.Accounts.Add(account);
        return account;
    }

    /// <summary>
    /// Path under Unity's persistent data folder, where the library writes its files.
    /// </summary>
    static string Saved(string name) => Path.Combine(Application.persistentDataPath, name);

    /// <summary>Starts a library call with the services out of reach (the default address).</summary>
    static void Offline(Action call)
    {
        // Requests started inside call go to the default address. The state returns to Local right
        // after, so requests made later in the same test reach the local server again, as S3's
        // username update does after the failed create.
        Constants.Service_State = ServicesState.Default;
        call();
        Constants.Service_State = ServicesState.Local;
    }

    [Fact]
    public void S1_EmailSignInIsSavedEncryptedRestoredAtStartAndLogoutDeletesIt()
    {
        var account = NewAccount();
        StartLibrary();
        AuthenticateEmailResponseArgs reply = null;
        ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted += (s, e) => reply = e;

        // A wrong password returns WrongPassword, leaves no current user and writes no auth file.
        ManagerHelper.VelvetraID.AuthenticateAsync(new AuthenticateRequest { Email = account.Email, Password = "wrong" });
        Assert.True(StepUntil(() => reply != null));
        Assert.Equal(ServicesServer.WrongPassword, reply.IdReturnCode);
        Assert.Null(ManagerHelper.VelvetraID.CurrentUser);
        Assert.False(File.Exists(Saved("auth.evritro")));

        reply = null;
        ManagerHelper.VelvetraID.AuthenticateAsync(new AuthenticateRequest { Email = account.Email, Password = account.Password });
        Assert.True(StepUntil(() => reply != null));
        Assert.Equal(0, reply.IdReturnCode);
        Assert.Equal(account.Key, ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey);
        Assert.Equal(account.AuthToken, ManagerHelper.VelvetraID.CurrentUser.AuthToken);
        // The auth file is encrypted: the raw text lacks the key while its decryption contains it.
        string stored = File.ReadAllText(Saved("auth.evritro"));
        Assert.DoesNotContain(account.Key, stored);
        Assert.Contains(account.Key, ManagerHelper.Cryptography.DecryptString(stored));
        int authErrors = 0;
        bool resetFailed = false;
        ManagerHelper.VelvetraID.OnAuthenticateError += (s, e) => authErrors++;
        ManagerHelper.VelvetraID.OnResetPasswordError += (s, e) => resetFailed = true;
        // A reset-password request that cannot reach the services raises only its own error event,
        // so authErrors stays at zero.
        Offline(() => ManagerHelper.VelvetraID.ResetPasswordAsync(new ResetPasswordRequest { Email = account.Email }));
        Assert.True(StepUntil(() => resetFailed));
        Assert.Equal(0, authErrors);

        // Reset plus a new start acts as a relaunch. The saved user is restored at once, before
        // re-authentication ends, and keeps the same key afterwards.
        EngineHost.Reset();
        StartLibrary();
        Assert.Equal(account.Email, ManagerHelper.VelvetraID.CurrentUser.Email);
        Assert.True(StepUntil(() => !ManagerHelper.VelvetraID.IsAuthenticating));
        Assert.Equal(account.Key, ManagerHelper.VelvetraID.CurrentUser.VelvetraIDKey);

        // Logout both clears the user and deletes the saved auth file.
        ManagerHelper.VelvetraID.Logout();
        Assert.Null(ManagerHelper.VelvetraID.CurrentUser);
        Assert.False(File.Exists(Saved("auth.evritro")));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S2_TheBrokersTokenSignsIn()
    {
        StartLibrary();
        // Broker sign-in takes a provider, so the test waits for the usage report to fill the
        // list.
        Assert.True(StepUntil(() => ManagerHelper.VelvetraID.Providers.Count > 0));
        string token = null;
        ManagerHelper.Hardware.OnLoginWithBrokerCompleted += (s, e) => token = e.AccessToken;
        ManagerHelper.Hardware.LoginWithBroker(ManagerHelper.VelvetraID.Providers[0]);

        AuthenticateEmailResponseArgs reply = null;
        ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted += (s, e) => reply = e;
        // 1 is the type code of the only provider, as S4 checks.
        ManagerHelper.VelvetraID.AuthenticateBroker(token, 1);
        Assert.True(StepUntil(() => reply != null));
        Assert.Equal(0, reply.IdReturnCode);
        var user = ManagerHelper.VelvetraID.CurrentUser;
        // The signed-in user must match one server account on key, FacebookId and token, and the
        // sign-in is saved just as an email one is.
        Assert.Contains(Server.Accounts.ToArray(), a => a.Key == user.VelvetraIDKey && a.FacebookId == user.FacebookId && a.AuthToken == user.AuthToken);
        Assert.True(File.Exists(Saved("auth.evritro")));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S3_AccountCallsPostTheirFieldsAndReportTheReply()
    {
        StartLibrary();
        var id = ManagerHelper.VelvetraID;
        string email = Guid.NewGuid().ToString("N") + "@example.com";
        CreateVelvetraIDArgs created = null;
        id.OnCreateVelvetraIdCompleted += (s, e) => created = e;
        // The server creates the account with the posted password, and the reply carries its key
        // and token.
        id.CreateSimpleVelvetraIDAsync(new CreateVelvetraIDRequest { Email = email, Password = "pw1", Username = "Ana" });
        Assert.True(StepUntil(() => created != null));
        Assert.Equal(0, created.IdReturnCode);
        var account = Server.Accounts.ToArray().Single(a => a.Email == email);
        Assert.Equal(account.Key, created.VelvetraIdKey);
        Assert.Equal(account.AuthToken, created.AuthToken);
        Assert.Equal("pw1", account.Password);

        created = null;
        id.CreateSimpleVelvetraIDAsync(new CreateVelvetraIDRequest { Email = email, Password = "pw2", Username = "Bia" });
        Assert.True(StepUntil(() => created != null));
        // Reusing the e-mail returns AlreadyExists along with the server's message.
        Assert.Equal(ServicesServer.AlreadyExists, created.IdReturnCode);
        Assert.Equal("E-mail already registered", created.Message);

        UpdateUsernameArgs updated = null;
        id.OnUpdateCompleted += (s, e) => updated = e;
        // The server changes the account object in place, and the test holds that same object, so
        // account.UserName shows the new name.
        id.UpdateUsernameAsync(new UpdateUsernameRequest { VelvetraIDKey = account.Key, Username = "Carla" });
        Assert.True(StepUntil(() => updated != null));
        Assert.Equal(0, updated.IdReturnCode);
        Assert.Equal("Carla", account.UserName);

        ResetPasswordArgs reset = null;
        id.OnResetPasswordCompleted += (s, e) => reset = e;
        id.ResetPasswordAsync(new ResetPasswordRequest { Email = email });
        Assert.True(StepUntil(() => reset != null));
        Assert.Equal(0, reset.IdReturnCode);
        // The reset is recorded on the server by e-mail.
        Assert.Contains(email, Server.PasswordResets.ToArray());

        SubmitFeedbackArgs feedback = null;
        id.OnSubmitFeedbackCompleted += (s, e) => feedback = e;
        id.SubmitFeedbackAsync(new SubmitFeedbackRequest
        {
            VelvetraIDKey = account.Key, AuthToken = account.AuthToken, UserName = "Carla", UserEmail = email, Text = "Great cave", FeedbackTypeCode = 2
        });
        Assert.True(StepUntil(() => feedback != null));
        Assert.Equal(0, feedback.IdReturnCode);
        Assert.Equal("Feedback received", feedback.Message);
        // Feedback arrives as form fields; the last entry for this e-mail shows the type code
        // posted as the string "2".
        var sent = Server.Feedback.ToArray().Last(f => f["email"] == email);
        Assert.Equal("Great cave", sent["text"]);
        Assert.Equal("2", sent["feedbackTypeCode"]);
        Assert.Equal(account.Key, sent["velvetraIdKey"]);

        // stale counts error events of calls that already got their replies; none may fire when a
        // later request fails.
        int stale = 0;
        id.OnUpdateUsernameError += (s, e) => stale++;
        id.OnResetPasswordError += (s, e) => stale++;
        id.OnSubmitFeedbackError += (s, e) => stale++;
        bool createFailed = false;
        id.OnCreateVelvetraIdError += (s, e) => createFailed = true;
        // Only the create goes to the unreachable address. Its error fires, and the update sent
        // after it still succeeds.
        Offline(() => id.CreateSimpleVelvetraIDAsync(new CreateVelvetraIDRequest { Email = "x" + email, Password = "pw3", Username = "Dia" }));
        Assert.True(StepUntil(() => createFailed));
        (created, updated) = (null, null);
        id.UpdateUsernameAsync(new UpdateUsernameRequest { VelvetraIDKey = account.Key, Username = "Dora" });
        Assert.True(StepUntil(() => updated != null));
        // The failed create neither triggers the earlier error handlers nor later picks up the
        // update's reply as a create completion, so created stays null.
        Assert.Equal((0, null), (stale, created));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S4_TheUsageReportPostsTheUseCountAndFillsProviders()
    {
        StartLibrary();
        Assert.True(StepUntil(() => ManagerHelper.VelvetraID.Providers.Count > 0));
        // The server reports one provider: type 1, native sign-in allowed, scope "email".
        var provider = ManagerHelper.VelvetraID.Providers.Single();
        Assert.Equal(1, provider.AuthProviderTypeCode);
        Assert.True(provider.AllowsNative);
        Assert.Equal("email", provider.Scope);
        // Server.Usage is keyed by device ID. The first start reports one use and the relaunch
        // reports two, so the count persists across starts; S9 reads it back as TOTALUSES.
        Assert.Equal(1, Server.Usage[ManagerHelper.Hardware.ID]);

        EngineHost.Reset();
        StartLibrary();
        Assert.True(StepUntil(() => ManagerHelper.VelvetraID.Providers.Count > 0));
        Assert.Equal(2, Server.Usage[ManagerHelper.Hardware.ID]);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S5_PreAuthTokenIsPendingUntilSignedInOnItsPage()
    {
        var account = NewAccount();
        StartLibrary();
        PreAuthTokenArgs token = null;
        var preAuth = new PreAuthToken();
        preAuth.OnGetPreAuthTokenCompleted += (s, e) => token = e;
        preAuth.GetPreAuthToken();
        Assert.True(StepUntil(() => token != null));
        Assert.Equal(IdReturnCode.RC_SUCCESS, token.IdReturnCode);
        // The token reply's URL is Server.BaseUrl plus "/preauth?token=" plus the token.
        Assert.Equal(Server.BaseUrl + "/preauth?token=" + token.PreAuthToken, token.ULR);

        var statuses = new List<GetPreAuthTokenStatusArgs>();
        var status = new GetPreAuthStatus();
        status.OnGetPreAuthTokenStatus += (s, e) => statuses.Add(e);
        status.GetStatus(token.PreAuthToken);
        Assert.True(StepUntil(() => statuses.Count > 0));
        // Before anyone signs in on the page, the status is Pending and no auth file exists.
        Assert.Equal(ServicesServer.Pending, (int)statuses.Single().IdReturnCode);
        Assert.False(File.Exists(Saved("auth.evritro")));

        // The page is posted from outside the engine with a plain HttpClient, as a browser would
        // post it.
        var signIn = new System.Net.Http.FormUrlEncodedContent(new Dictionary<string, string> { { "email", account.Email }, { "password", account.Password } });
        using (var page = new System.Net.Http.HttpClient())
            Assert.Equal("Signed in", page.PostAsync(token.ULR, signIn).Result.Content.ReadAsStringAsync().Result);
        statuses.Clear();
        status.GetStatus(token.PreAuthToken);
        Assert.True(StepUntil(() => statuses.Count > 0));
        // Once someone signs in on the page, the status carries the account's e-mail and token,
        // and the library saves the sign-in.
        Assert.Equal(IdReturnCode.RC_SUCCESS, statuses[0].IdReturnCode);
        Assert.Equal(account.Email, statuses[0].VelvetraIdInfo.Email);
        Assert.Equal(account.AuthToken, statuses[0].VelvetraIdInfo.AuthToken);
        Assert.True(File.Exists(Saved("auth.evritro")));

        // Another request's failure leaves the status waiting for its own reply; unreachable, both fail.
        statuses.Clear();
        // The failing token request starts before the status request, and both share the network
        // manager.
        Offline(() => new PreAuthToken().GetPreAuthToken());
        status.GetStatus(token.PreAuthToken);
        Assert.True(StepUntil(() => statuses.Count > 0));
        Assert.Equal(IdReturnCode.RC_SUCCESS, statuses.Single().IdReturnCode);
        token = null;
        statuses.Clear();
        Offline(() => { preAuth.GetPreAuthToken(); status.GetStatus("unknown"); });
        Assert.True(StepUntil(() => token != null && statuses.Count > 0));
        Assert.NotEqual(IdReturnCode.RC_SUCCESS, token.IdReturnCode);
        Assert.NotEqual(IdReturnCode.RC_SUCCESS, statuses.Single().IdReturnCode);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S6_SubmittedScoresComeBackRanked()
    {
        StartLibrary();
        var score = ManagerHelper.VelvetraScore;
        var low = NewAccount("Low");
        var high = NewAccount("High");
        int submitted = 0;
        // A success adds 1 and a failure adds 100, so any failed submit makes the waits for
        // exactly 1 and 2 never match.
        score.OnSubmitScoreCompleted += (s, e) => submitted += e.ScoreReturnCode == 0 ? 1 : 100;
        score.SubmitScoreAsync(new SubmitScoreRequest { VelvetraID = low.Key, AuthToken = low.AuthToken, Score = 120 });
        Assert.True(StepUntil(() => submitted == 1));
        score.SubmitScoreAsync(new SubmitScoreRequest { VelvetraID = high.Key, AuthToken = high.AuthToken, Score = 130 });
        Assert.True(StepUntil(() => submitted == 2));

        RetrieveScoreArgs ranking = null;
        score.OnRetrieveScoreCompleted += (s, e) => ranking = e;
        // An empty key asks for the whole ranking. Positions run from 1 to N with no gaps, and
        // High at 130 sits directly above Low at 120.
        score.RetrieveScoreAsync(new RetrieveScoreRequest { VelvetraIDKey = string.Empty });
        Assert.True(StepUntil(() => ranking != null));
        Assert.Equal(0, ranking.ScoreReturnCode);
        var h = ranking.Items.Single(i => i.VelvetraIdKey == high.Key);
        var l = ranking.Items.Single(i => i.VelvetraIdKey == low.Key);
        Assert.Equal(("High", 130, 120, "Low"), (h.Username, h.Score, l.Score, l.Username));
        Assert.Equal(h.Position + 1, l.Position);
        Assert.Equal(ranking.Items.Select(i => i.Position), Enumerable.Range(1, ranking.Items.Count));

        ranking = null;
        // With Low's key, only Low's entry comes back, at the same position as in the full list.
        score.RetrieveScoreAsync(new RetrieveScoreRequest { VelvetraIDKey = low.Key });
        Assert.True(StepUntil(() => ranking != null));
        Assert.Equal(l.Position, ranking.Items.Single().Position);

        int submitErrors = 0, retrieveErrors = 0;
        score.OnSubmitScoreError += (s, e) => submitErrors++;
        score.OnRetrieveScoreError += (s, e) => retrieveErrors++;
        ranking = null;
        // The offline submit of 140 fails once with no completion, so submitted stays 2. The
        // retrieve started after it succeeds and still shows 120.
        Offline(() => score.SubmitScoreAsync(new SubmitScoreRequest { VelvetraID = low.Key, AuthToken = low.AuthToken, Score = 140 }));
        score.RetrieveScoreAsync(new RetrieveScoreRequest { VelvetraIDKey = low.Key });
        Assert.True(StepUntil(() => ranking != null && submitErrors > 0));
        // The extra time lets late or duplicate events arrive before the counts are compared.
        EngineHost.Run(0.2f);
        Assert.Equal((1, 0, 2, 120), (submitErrors, retrieveErrors, submitted, ranking.Items.Single().Score));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S7_AnAdRecordComesBack()
    {
        var start = StartLibrary();
        // A fresh ad manager shares the library's network and serialization managers.
        var ads = new VelvetraADManager(EvritroConstants.VelvetraServicesVersion, ManagerHelper.Network, ManagerHelper.Serialization);
        RetrieveAdArgs ad = null;
        ads.OnGetAdCompleted += (s, e) => ad = e;
        var ask = new RetrieveAdRequest
        {
            ProductKey = EvritroConstants.ProductKey, AdIndex = 3, DeviceTypeCode = EvritroConstants.DeviceTypeCode,
            DeviceString = ManagerHelper.Hardware.ID, DeviceWidth = Screen.width, DeviceHeight = Screen.height, ClientVersion = EvritroConstants.ClientVersion
        };
        ads.GetAdAsync(ask);
        Assert.True(StepUntil(() => ad != null));
        // The reply echoes the slot and uses the product key as its target.
        Assert.Equal((0, 3, EvritroConstants.ProductKey), (ad.AdReturnCode, ad.AdIndex, ad.TargetKey));
        var request = Server.AdRequests.ToArray().Last();
        Assert.Equal(("3", Screen.width.ToString()), (request["adIndex"], request["deviceWidth"]));
        // PubId is "ad" followed by the server's count of ad requests; with three requests
        // recorded it would be "ad3".
        Assert.Equal("ad" + Server.AdRequests.Count, ad.PubId);

        // Two slots asked after another request on the shared manager: one ad each, in its slot.
        var slots = new List<int>();
        ads.OnGetAdCompleted += (s, e) => slots.Add(e.AdIndex);
        new PreAuthToken().GetPreAuthToken();
        // ask is changed between the two calls, and the replies come back as slots 1 then 2, so
        // each request uses the index it had when it was sent.
        ask.AdIndex = 1;
        ads.GetAdAsync(ask);
        ask.AdIndex = 2;
        ads.GetAdAsync(ask);
        Assert.True(StepUntil(() => slots.Count >= 2));
        EngineHost.Run(0.2f);
        Assert.Equal(new[] { 1, 2 }, slots);

        // A failed request is reported and leaves no handler to answer the next reply twice.
        string failed = null;
        ads.OnGetAdError += (s, e) => failed = e.Message;
        Offline(() => ads.GetAdAsync(ask));
        Assert.True(StepUntil(() => failed != null));
        slots.Clear();
        ads.GetAdAsync(ask);
        Assert.True(StepUntil(() => slots.Count > 0));
        // The extra 0.2 s gives any duplicate completion time to arrive before Assert.Single.
        EngineHost.Run(0.2f);
        Assert.Single(slots);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S8_AnOrderIsCreatedConfirmedUnpaidAndThePaymentPageResponds()
    {
        var account = NewAccount();
        var start = StartLibrary();
        ManagerHelper.VelvetraID.AuthenticateAsync(new AuthenticateRequest { Email = account.Email, Password = account.Password });
        Assert.True(StepUntil(() => ManagerHelper.VelvetraID.CurrentUser != null));
        var pay = new VelvetraPayManager();
        CreateOrderResponseArgs order = null;
        pay.OnCreateOrderCompleted += (s, e) => order = e;
        // The arguments map to pay type 2, amount 199, the product item and "store"; the server
        // order is tied to the signed-in account.
        pay.CreateOrder(2, 199, "gem_tier_01", "store");
        Assert.True(StepUntil(() => order != null));
        Assert.Equal(0, order.ReturnCode);
        var held = Server.Orders.ToArray().Single(o => o.Key == order.EvritroPayOrderKey);
        Assert.Equal((account.Key, 199, 2, "gem_tier_01"), (held.AccountKey, held.Amount, held.PayTypeCode, held.ProductItem));

        bool? paid = null;
        pay.OnConfirmOrderCompleted += (s, e) => paid = e;
        // Confirming stores the signed request on the server order and reports false, meaning
        // unpaid.
        pay.ConfirmOrder(order.EvritroPayOrderKey, "signed");
        Assert.True(StepUntil(() => paid != null));
        Assert.False(paid.Value);
        Assert.Equal("signed", held.SignedRequest);

        int responses = 0, loads = 0;
        var web = new WebViewContainer(start);
        web.GetResponse += (s, e) => loads++;
        // Shows pages in a 320 by 480 web view, centred vertically.
        var payment = new PaymentController(web, 320, 480, VerticalAlignment.Middle);
        payment.OnGetResponseCompleted += (s, e) => responses++;
        payment.Show(new Uri(Server.BaseUrl + "/pay/" + order.EvritroPayOrderKey));
        // Hiding right after showing still lets the page load, so loads reaches 1, but raises no
        // response. The second Show raises one, giving 1 response and 2 loads.
        payment.Hide();
        Assert.True(StepUntil(() => loads == 1));
        payment.Show(new Uri(Server.BaseUrl + "/pay/" + order.EvritroPayOrderKey));
        Assert.True(StepUntil(() => responses > 0));
        EngineHost.Run(0.2f);
        Assert.Equal((1, 2), (responses, loads));
        string page;
        // A page served outside Server also raises a response, bringing the count to 2.
        using (Serve(Encoding.UTF8.GetBytes("<html>Thank you</html>"), out page))
        {
            payment.Show(new Uri(page + "done"));
            Assert.True(StepUntil(() => responses == 2));
        }

        // An order asked after another request gets its own reply; unreachable, no order and unpaid.
        order = null;
        new PreAuthToken().GetPreAuthToken();
        pay.CreateOrder(2, 199, "gem_tier_01", "store");
        Assert.True(StepUntil(() => order != null));
        Assert.Equal(0, order.ReturnCode);
        order = null;
        paid = null;
        // Both unreachable calls still raise their completion events, which is what the wait below
        // depends on.
        Offline(() => { pay.CreateOrder(2, 199, "gem_tier_01", "store"); pay.ConfirmOrder(held.Key, "signed"); });
        Assert.True(StepUntil(() => order != null && paid != null));
        Assert.Equal((-1, false), (order.ReturnCode, paid.Value));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S9_ConfigurationIsSavedEncryptedAndLoadedAtTheNextStart()
    {
        StartLibrary();
        var config = ManagerHelper.Configuration;
        config.AddValue("Music", "off");
        // AddValues replaces Music's "off" with "on" and adds Nick, and an unknown key gives null.
        config.AddValues(new List<ConfigurationModel> { new ConfigurationModel { Key = "Music", Value = "on" }, new ConfigurationModel { Key = "Nick", Value = "Ana" } });
        Assert.Equal("on", config.GetValue("Music").Value);
        Assert.Null(config.GetValue("Missing"));
        config.SaveToFile();
        // SaveToFile writes config.evritro encrypted, so the raw text hides the keys.
        string stored = File.ReadAllText(Saved("config.evritro"));
        Assert.DoesNotContain("Nick", stored);
        Assert.Contains("Nick", ManagerHelper.Cryptography.DecryptString(stored));

        EngineHost.Reset();
        StartLibrary();
        config = ManagerHelper.Configuration;
        // After the relaunch the saved values load together with TOTALUSES, which reads "2" on
        // this second start, making three values.
        Assert.Equal(("on", "Ana", "2"), (config.GetValue("Music").Value, config.GetValue("Nick").Value, config.GetValue("TOTALUSES").Value));
        Assert.Equal(3, config.GetAllValues().Count);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S10_FilesAreSavedLoadedCheckedDeletedCombinedAndUnzipped()
    {
        StartLibrary();
        var file = ManagerHelper.File;
        var events = new List<string>();
        LoadFileArgs loaded = null, combined = null;
        bool? exists = null, unzipped = null;
        file.OnSaveFileCompleted += (s, e) => events.Add("saved " + e.FileName);
        file.OnDeleteFileCompleted += (s, e) => events.Add("deleted " + e.FileName);
        file.OnLoadFileCompleted += (s, e) => loaded = e;
        file.OnCheckFileExistsCompleted += (s, e) => exists = e.Exists;
        file.OnCombinedFileCompleted += (s, e) => combined = e;
        file.OnDecompressFileCompleted += (s, e) => unzipped = e.DecompressionOK;
        byte[] data = { 1, 2, 3, 4 };

        // Save, load and existence checks raise their events before returning, so the assertions
        // follow without stepping the engine.
        file.SaveAsync("saves/run.bin", data);
        file.LoadAsync("saves/run.bin");
        Assert.Equal("saves/run.bin", loaded.FileName);
        Assert.Equal(data, loaded.FileStream);
        file.CheckFileExistsAsync("saves/run.bin");
        Assert.True(exists);
        file.DeleteFile("saves/run.bin");
        file.CheckFileExistsAsync("saves/run.bin");
        Assert.False(exists);
        file.LoadAsync("saves/run.bin");
        // Loading a deleted file still reports, with a null stream.
        Assert.Null(loaded.FileStream);
        // Only saves and deletes add to events, in call order.
        Assert.Equal(new[] { "saved saves/run.bin", "deleted saves/run.bin" }, events);

        // Parts are appended in order, and the true flag on the last part finishes the file,
        // reported after stepping as 1, 2, 3.
        file.CombineDownloadedFiles("part1", new byte[] { 1, 2 }, false);
        file.CombineDownloadedFiles("part2", new byte[] { 3 }, true);
        Assert.True(StepUntil(() => combined != null));
        Assert.Equal(new byte[] { 1, 2, 3 }, combined.FileStream);

        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
        {
            using (var writer = new StreamWriter(archive.CreateEntry("level.txt").Open()))
                writer.Write("rails and gems");
            // This entry's "../" name would point at the data folder itself, where the test later
            // checks that nothing was written.
            using (var writer = new StreamWriter(archive.CreateEntry("../outside.txt").Open()))
                writer.Write("no");
        }
        file.SaveAsync("packs/level.zip", zip.ToArray());
        // Output is read back from the levels folder under the data path, which the test creates
        // before extracting.
        Directory.CreateDirectory(Saved("levels"));
        file.DecompressFile("level.zip", "packs", "packs\\levels");
        Assert.True(unzipped);
        Assert.Equal("rails and gems", File.ReadAllText(Saved("levels/level.txt")));
        Assert.False(File.Exists(Saved("outside.txt")));

        var packed = new MemoryStream();
        // Packed through a stream that can't seek, so the entry's sizes follow its data.
        using (var archive = new ZipArchive(new GZipStream(packed, CompressionLevel.Fastest), ZipArchiveMode.Create))
        using (var writer = new StreamWriter(archive.CreateEntry("maps/long.txt").Open()))
            writer.Write(new string('g', 10000));
        var streamed = new MemoryStream();
        // Ungzipping yields the raw zip bytes. Extraction must still read all 10,000 characters
        // and create the maps subfolder.
        new GZipStream(new MemoryStream(packed.ToArray()), CompressionMode.Decompress).CopyTo(streamed);
        file.SaveAsync("packs/long.zip", streamed.ToArray());
        file.DecompressFile("long.zip", "packs", "packs\\levels");
        Assert.Equal(new string('g', 10000), File.ReadAllText(Saved("levels/maps/long.txt")));
        file.DecompressFile("missing.zip", "packs", "packs\\levels");
        // A missing archive reports false.
        Assert.False(unzipped);

        File.WriteAllText(Saved("cache"), "fresh");
        File.WriteAllText(Saved("001.pkg"), "fresh");
        ((FileManager)file).ClearCacheByDate();
        file.EraseFilesInPath("*.pkg");
        Assert.True(File.Exists(Saved("cache")) && File.Exists(Saved("001.pkg")));
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>Serves the bytes on a free 127.0.0.1 port until disposed; sets the URL.</summary>
    static HttpListener Serve(byte[] body, out string url)
    {
        // Binding to port 0 lets the OS pick a free port. The probe is stopped so HttpListener can
        // take that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // The background loop answers every request, whatever its path, with the same bytes while
        // the listener is listening.
        System.Threading.Tasks.Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        return listener;
    }

    [Fact]
    public void S11_DownloadsAreSavedAndReportedAndOfflineReportsNothing()
    {
        var start = StartLibrary();
        var network = ManagerHelper.Network;
        byte[] body = Encoding.UTF8.GetBytes("bundle bytes");
        string url;
        using (Serve(body, out url))
        {
            var reports = new List<DownloadCompletedArgs>();
            network.OnDownloadCompleted += (s, e) => reports.Add(e);
            // A download is both reported with its bytes and saved under the data path.
            network.DownloadFileAsync(url + "level.bin", "downloads/level.bin");
            Assert.True(StepUntil(() => reports.Count > 0));
            Assert.Equal(body, reports[0].File);
            Assert.Equal(body, File.ReadAllBytes(Saved("downloads/level.bin")));
            // Two downloads run at once and each completes, making three reports in all.
            network.DownloadFileAsync(url + "a.bin", "downloads/a.bin");
            network.DownloadFileAsync(url + "b.bin", "downloads/b.bin");
            Assert.True(StepUntil(() => reports.Count == 3));
            Assert.Equal(body, File.ReadAllBytes(Saved("downloads/a.bin")));
            // A FakeNetworkManager built on the start object saves both files as well.
            var fake = new FakeNetworkManager(start);
            fake.DownloadFileAsync(url + "a.bin", "downloads/fake-a.bin");
            fake.DownloadFileAsync(url + "b.bin", "downloads/fake-b.bin");
            Assert.True(StepUntil(() => File.Exists(Saved("downloads/fake-a.bin")) && File.Exists(Saved("downloads/fake-b.bin"))));

            string text = null;
            // The handler checks the URL because the event is shared with other string requests.
            network.OnGetStringCompleted += (s, e) => { if (e.Url == url + "plain") text = e.Value; };
            network.GetStringAsync(url + "plain", "POST", false, new Dictionary<string, string>());
            Assert.True(StepUntil(() => text != null));
            Assert.Equal("bundle bytes", text);

            network.DonwloadGameBundle(url + "bundle");
            // It polls the download each frame instead of waiting for it.
            for (int i = 0; i < 400 && network.TypedDownloadedResource == null; i++)
            {
                System.Threading.Thread.Sleep(5);
                EngineHost.Step();
            }
            Assert.NotNull(network.TypedDownloadedResource);
            // The bundle is saved as "Bundles" plus the bundle version, giving "Bundles1.unity3d"
            // here.
            Assert.Equal(body, File.ReadAllBytes(Saved("Bundles1.unity3d")));
            EvritroConstants.BundleVersion = 2;
            // With version 2 and an unreachable address, the resource clears to null and no
            // Bundles2 file appears.
            network.DonwloadGameBundle("http://127.0.0.1:9/bundle");
            for (int i = 0; i < 400 && network.TypedDownloadedResource != null; i++)
            {
                System.Threading.Thread.Sleep(5);
                EngineHost.Step();
            }
            Assert.Null(network.TypedDownloadedResource);
            Assert.False(File.Exists(Saved("Bundles2.unity3d")));

            EngineHost.Reachability = NetworkReachability.NotReachable;
            reports.Clear();
            network.DownloadFileAsync(url + "other.bin", "downloads/other.bin");
            // With no reachability, the download reports a null result at once, before any step,
            // and writes nothing.
            Assert.Equal(new DownloadCompletedArgs[] { null }, reports);
            EngineHost.Run(0.1f);
            Assert.False(File.Exists(Saved("downloads/other.bin")));
        }
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void S12_DeviceLocationAndSerializationAnswerAfterTheStart()
    {
        EngineHost.Language = SystemLanguage.Portuguese;
        StartLibrary();
        // The hardware ID is Unity's device unique identifier.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, ManagerHelper.Hardware.ID);
        Assert.False(string.IsNullOrEmpty(ManagerHelper.Hardware.ID));
        // The language is read on each access, so changing it after the start changes the answer.
        Assert.Equal("pt-BR", ManagerHelper.Hardware.DeviceLanguage);
        EngineHost.Language = SystemLanguage.English;
        Assert.Equal("en-US", ManagerHelper.Hardware.DeviceLanguage);

        var position = ManagerHelper.Geolocation.Position;
        // Without location data the position is 0,0, the status is "Failed" and the service is not
        // available.
        Assert.Equal((0d, 0d), (position.Latitude, position.Longitude));
        Assert.Equal("Failed", ManagerHelper.Geolocation.CurrentStatus);
        Assert.False(ManagerHelper.Geolocation.IsAvaiable);
        Assert.Equal(SystemInfo.operatingSystem, ManagerHelper.Hardware.DeviceSystemVersion);
        var culture = CultureInfo.CurrentCulture;
        try
        {
            // pt-BR uses a comma as its decimal separator, so parsing "-23.5;-46.25" correctly
            // under it shows the web geolocation does not read numbers with the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("pt-BR");
            EvritroConstants.DeviceTypeCode = (int)Velvetra.Device.Engine.DeviceType.UnityWeb;
            var web = new GeolocationManager();
            web.Geolocation("-23.5;-46.25");
            Assert.Equal((-23.5, -46.25), (web.Position.Latitude, web.Position.Longitude));
        }
        finally
        {
            // Culture and device type are static, so both are restored for later tests, with the
            // device type set back to 2.
            CultureInfo.CurrentCulture = culture;
            EvritroConstants.DeviceTypeCode = 2;
        }

        var serialization = ManagerHelper.Serialization;
        var json = (Dictionary<string, object>)serialization.JsonDeserialize(serialization.JsonSerialize(
            new Dictionary<string, object> { { "Name", "Ana" }, { "Score", 120 }, { "Tags", new List<object> { "a", "b" } } }));
        // The number may come back as a numeric type other than int, hence Convert.ToInt32, and
        // the list comes back as List<object>.
        Assert.Equal(("Ana", 120), ((string)json["Name"], Convert.ToInt32(json["Score"])));
        Assert.Equal(new object[] { "a", "b" }, (List<object>)json["Tags"]);

        var settings = new Dictionary<string, string> { { "Music", "on" }, { "Nick", "Ana & <Bia>" } };
        // The XML round trip keeps "&" and "<" in values intact.
        Assert.Equal(settings, serialization.XmlDeserialize(serialization.XmlSerialize(settings)));
        Assert.Empty(EngineHost.Errors);
    }
}
