using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Analytics;
using ChartboostSDK;
using DeltaDNA;
using UnityEngine;
using Velvetra.CaveCoaster.Velvetra.Game.CaveCoaster.Assets.Scripts.DeltaDNA;
using Velvetra.Device.Engine.Unity;
using Xunit;

public class DeviceTests : GameTest
{
    [Fact]
    public void AdsAnalyticsSocialAndDeviceServicesGetWhatTheGameGivesThem()
    {
        // These lists are compared whole with Assert.Equal below, so entries left over from
        // earlier tests would make those asserts fail.
        Chartboost.Calls.Clear();
        HeyzapAds.Calls.Clear();
        Flurry.Instance.Calls.Clear();
        SDK.Instance.Events.Clear();
        var colliders = new[] { new GameObject("Play").AddComponent<BoxCollider>(), new GameObject("Store").AddComponent<BoxCollider>() };
        var moreGames = Make<ChartboostMoreGames>();
        EngineHost.Step();
        var shownWith = new List<bool>();
        // Records both colliders' enabled flags at the moment more apps are shown; expecting
        // false, false and then all enabled means the colliders are off while the view shows and
        // are turned back on afterwards.
        Action<CBLocation> display = l => shownWith.AddRange(Array.ConvertAll(colliders, c => c.enabled));
        Chartboost.didDisplayMoreApps += display;
        moreGames.OpenMoreGames();
        Assert.Equal(new[] { "cacheMoreApps Default", "showMoreApps Default" }, Chartboost.Calls);
        Assert.Equal(new[] { false, false }, shownWith);
        Assert.All(colliders, c => Assert.True(c.enabled));
        // Collider 0 is switched off and the network made unreachable: nothing new may be shown
        // (the count stays 2), yet collider 0 still ends up enabled.
        colliders[0].enabled = false;
        EngineHost.Reachability = NetworkReachability.NotReachable;
        moreGames.OpenMoreGames();
        Chartboost.didDisplayMoreApps -= display;
        Assert.Equal(2, shownWith.Count);
        Assert.True(colliders[0].enabled);
        // Reachability is restored because the later steps in this test expect a reachable
        // network.
        EngineHost.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        Make<HeyZapBehaviour>().ShowAd();
        Assert.Equal(new[] { "start YOUR_HEYZAP_PUBLISHER_ID", "show default" }, HeyzapAds.Calls);

        // The init delegate sets both keys; the expected record has Init with the Android key only
        // and StartSession with both keys.
        Make<FlurryManager>(f => { f.IphoneKey = "ios-key"; f.AndroidKey = "android-key"; });
        FlurryManager.Instance.CreateEvent("Run_Results", new Dictionary<string, string> { { "distance", "120" } });
        Assert.Equal(new[] { "Init android-key", "StartSession ios-key android-key", "LogEvent Run_Results distance=120" }, Flurry.Instance.Calls);

        // These static values come back as event params below, e.g. "Keg" as killedBy and 42 as
        // gemsCollected.
        DataAnalytics.ObjectHited = "Keg";
        DataAnalytics.NumberGems = 42;
        DataAnalytics.PlayerKilledFPS = 55;
        AnalyticsManager.Instance.SendAnalyticsGameplay();
        AnalyticsManager.Instance.SendAnalyticsPerformance();
        AnalyticsManager.Instance.MissionFailed("Sector", "0", false);
        AnalyticsManager.Instance.TransactionAnalytics("Gems", "GooglePlay", "PURCHASE", "Gems", "Gems", 3, 100, "Gem");
        var events = SDK.Instance.Events;
        Assert.Equal(new[] { "playerDeath", "performanceCheck", "missionFailed", "transaction" }, events.ConvertAll(e => e.Key));
        Assert.Equal("Keg", events[0].Value.Params["killedBy"]);
        Assert.Equal(42, events[0].Value.Params["gemsCollected"]);
        Assert.Equal(55, events[1].Value.Params["playerKilledFPS"]);
        // MissionFailed called with false is expected to give "GameOver", and the transaction name
        // is expected to join "Gems" and 3 as "Gems 3".
        Assert.Equal("GameOver", events[2].Value.Params["terminationReason"]);
        Assert.Equal("Gems 3", events[3].Value.Params["transactionName"]);
        Assert.IsType<ProductBuilder>(events[3].Value.Params["productsReceived"]);

        Make<GooglePlaySocial>();
        Make<PushNotification>(p => { p.AppID = "app-id"; p.GoogleNumberProject = "1234"; });
        Make<HideAndroidButtons>();
        // One frame is stepped so that the three new scripts run, after which Social.Active must
        // be the Play Games platform with its user signed in.
        EngineHost.Step();
        Assert.IsType<GooglePlayGames.PlayGamesPlatform>(Social.Active);
        Assert.True(Social.localUser.authenticated);
        Assert.Equal("app-id", GameThrive.AppId);
        Assert.Equal("1234", GameThrive.GoogleProjectNumber);
        EngineHost.Focus(true);
        EngineHost.Focus(false);
        EngineHost.Focus(true);
        // The Android call record is never cleared in this test, so the count of two covers every
        // call made so far; it matches the two times focus is gained.
        Assert.Equal(2, AndroidJavaObject.Calls.FindAll(c => c == "getDecorView.setSystemUiVisibility").Count);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void PublicIpIsReadFromTheGeoServiceAndStaysEmptyWhenUnreachable()
    {
        new GameObject("Velvetra").AddComponent<VelvetraStart>();
        // IP is static, so it is reset first, because a value left from elsewhere would hide the
        // empty result expected when no listener exists.
        GetIP.IP = string.Empty;
        new GameObject("IP").AddComponent<GetIP>();
        EngineHost.Run(0.1f);
        Assert.Equal(string.Empty, GetIP.IP);

        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        string asked = null;
        Task.Run(() =>
        {
            using (var client = server.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream()))
            {
                asked = reader.ReadLine();
                // Reads header lines up to the blank line that ends the request head, so the reply
                // is sent only after the whole head has arrived.
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                var body = Encoding.UTF8.GetBytes("{\"ip\":\"203.0.113.7\",\"country\":\"Portugal\"}");
                // Content-Length and Connection: close tell the client where the body ends.
                var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                client.GetStream().Write(head, 0, head.Length);
                client.GetStream().Write(body, 0, body.Length);
            }
        });
        OutsideProxy.Address = new Uri("http://" + server.LocalEndpoint + "/");
        new GameObject("IP").AddComponent<GetIP>();
        EngineHost.Run(0.1f);
        server.Stop();
        // The request line carries the absolute URI, which is the form a request sent through an
        // HTTP proxy takes.
        Assert.Equal("GET http://www.telize.com/geoip HTTP/1.1", asked);
        Assert.Equal("203.0.113.7", GetIP.IP);
        Assert.Empty(EngineHost.Errors);
    }
}
