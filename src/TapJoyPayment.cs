/*
 * Connects to Tapjoy at Start when the device has a network, then polls the player's tap point
 * balance every five seconds once connected. Any positive balance is turned into BigGems, the
 * player data is saved, and the same amount is spent from the Tapjoy balance. Awake subscribes
 * handlers to the plugin's static events and OnDisable removes the same ones; most handlers are
 * empty. Pause and resume are forwarded to the plugin, and after an opened view closes the balance
 * is checked again.
 */
using Velvetra.Game.CaveCoasterScore;
using UnityEngine;
using System;
using System.Collections.Generic;

public class TapJoyPayment : MonoBehaviour, ITapjoyEvent
{
    /// <summary>
    /// These are the option keys passed in the connect flags, one per platform.
    /// </summary>
    private static string ENABLE_LOGGING_ANDROID = "enable_logging";
    private static string ENABLE_LOGGING_IOS = "TJC_OPTION_ENABLE_LOGGING";

    /// <summary>
    /// The connect callbacks set this, and CheckGems polls only while it is true.
    /// </summary>
    private bool m_logged;

    void Start()
    {
        // Without a network, neither the connection nor the polling loop starts.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        // CheckGems reschedules itself, so this one call starts a loop that repeats every five
        // seconds.
        Invoke("CheckGems", 5);

        if (Application.platform == RuntimePlatform.Android)
        {
            // Attaches the current thread to the Java VM before the Android plugin is called.
            AndroidJNI.AttachCurrentThread();
        }
        Dictionary<string, System.Object> connectFlags = new Dictionary<string, System.Object>();
        // Only Android and iPhone make a connect request; other platforms do not.
        if (Application.platform == RuntimePlatform.Android)
        {
            connectFlags.Add(ENABLE_LOGGING_ANDROID, true);
            TapjoyPlugin.RequestTapjoyConnect(Controller.TAPJOY_APP_ID, Controller.TAPJOY_SECRETKEY, connectFlags);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //debug bool can be set to true or false. Setting it to false will also suppress all other debug messages
            connectFlags.Add(ENABLE_LOGGING_IOS, true);
            connectFlags.Add("TJC_OPTION_COLLECT_MAC_ADDRESS", "1");

            TapjoyPlugin.RequestTapjoyConnect("YOUR_TAPJOY_IOS_APP_ID", "YOUR_TAPJOY_IOS_SECRET_KEY", connectFlags);
        }
    }

    void Awake()
    {
        Debug.Log("C#: Awaking and adding Tapjoy Events");
        // Awake runs before Start, so the handlers are in place before the connect request is
        // issued.
        TapjoyPlugin.connectCallSucceeded += HandleTapjoyConnectSuccess;
        TapjoyPlugin.connectCallFailed += HandleTapjoyConnectFailed;


        TapjoyPlugin.getTapPointsSucceeded += HandleGetTapPointsSucceeded;
        TapjoyPlugin.getTapPointsFailed += HandleGetTapPointsFailed;


        TapjoyPlugin.spendTapPointsSucceeded += HandleSpendTapPointsSucceeded;
        TapjoyPlugin.spendTapPointsFailed += HandleSpendTapPointsFailed;


        TapjoyPlugin.awardTapPointsSucceeded += HandleAwardTapPointsSucceeded;
        TapjoyPlugin.awardTapPointsFailed += HandleAwardTapPointsFailed;

        TapjoyPlugin.tapPointsEarned += HandleTapPointsEarned;

        TapjoyPlugin.getFullScreenAdSucceeded += HandleGetFullScreenAdSucceeded;
        TapjoyPlugin.getFullScreenAdFailed += HandleGetFullScreenAdFailed;

        TapjoyPlugin.videoAdStarted += HandleVideoAdStarted;
        TapjoyPlugin.videoAdFailed += HandleVideoAdFailed;
        TapjoyPlugin.videoAdCompleted += HandleVideoAdCompleted;

        TapjoyPlugin.viewOpened += HandleViewOpened;
        TapjoyPlugin.viewClosed += HandleViewClosed;

        TapjoyPlugin.showOffersFailed += HandleShowOffersFailed;

    }

    public void CheckGems()
    {
        // The timer is rescheduled even while not connected, so polling starts by itself once a
        // connect success arrives.
        if(m_logged)
            TapjoyPlugin.GetTapPoints();
        Invoke("CheckGems", 5);
    }

    void HandleShowOffersFailed()
    {
    }

    void HandleViewClosed(TapjoyViewType obj)
    {
        // Closing a plugin view re-reads the balance at once instead of waiting for the next poll.
        TapjoyPlugin.GetTapPoints();
    }

    void HandleViewOpened(TapjoyViewType obj)
    {
    }

    void HandleVideoAdCompleted()
    {
    }

    void HandleVideoAdFailed()
    {
    }

    void HandleVideoAdStarted()
    {
    }

    void HandleGetFullScreenAdFailed()
    {
    }

    void HandleGetFullScreenAdSucceeded()
    {
    }

    void HandleTapPointsEarned(int obj)
    {
    }

    void HandleAwardTapPointsFailed()
    {
    }

    void HandleAwardTapPointsSucceeded()
    {
    }

    void HandleSpendTapPointsFailed()
    {
    }

    void HandleSpendTapPointsSucceeded(int obj)
    {
    }

    void HandleGetTapPointsFailed()
    {
    }

    void HandleGetTapPointsSucceeded(int obj)
    {
        // Example: a balance of 30 adds 30 BigGems, saves the data, then spends 30 tap points.
        if (obj > 0)
        {
            Player.LoadedData.BigGems += obj;
            Controller.Instance.SaveUserData(Player.LoadedData);
            TapjoyPlugin.SpendTapPoints(obj);
        }
    }

    void HandleTapjoyConnectFailed()
    {
        m_logged = false;
    }

    void HandleTapjoyConnectSuccess()
    {
        TapjoyPlugin.GetTapPoints();
        // The balance is read as soon as the connection succeeds, before the first five-second
        // poll.
        m_logged = true;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            TapjoyPlugin.AppPause();
        }
        else 
        {
            TapjoyPlugin.AppResume();
        }   
    }

    void OnDisable()
    {
        Debug.Log("C#: Disabling and removing Tapjoy Events");
        // Removes exactly the handlers added in Awake; because the events are static, handlers
        // left attached would keep calling into this object.
        TapjoyPlugin.connectCallSucceeded -= HandleTapjoyConnectSuccess;
        TapjoyPlugin.connectCallFailed -= HandleTapjoyConnectFailed;


        TapjoyPlugin.getTapPointsSucceeded -= HandleGetTapPointsSucceeded;
        TapjoyPlugin.getTapPointsFailed -= HandleGetTapPointsFailed;


        TapjoyPlugin.spendTapPointsSucceeded -= HandleSpendTapPointsSucceeded;
        TapjoyPlugin.spendTapPointsFailed -= HandleSpendTapPointsFailed;


        TapjoyPlugin.awardTapPointsSucceeded -= HandleAwardTapPointsSucceeded;
        TapjoyPlugin.awardTapPointsFailed -= HandleAwardTapPointsFailed;

        TapjoyPlugin.tapPointsEarned -= HandleTapPointsEarned;

        TapjoyPlugin.getFullScreenAdSucceeded -= HandleGetFullScreenAdSucceeded;
        TapjoyPlugin.getFullScreenAdFailed -= HandleGetFullScreenAdFailed;

        TapjoyPlugin.videoAdStarted -= HandleVideoAdStarted;
        TapjoyPlugin.videoAdFailed -= HandleVideoAdFailed;
        TapjoyPlugin.videoAdCompleted -= HandleVideoAdCompleted;

        TapjoyPlugin.viewOpened -= HandleViewOpened;
        TapjoyPlugin.viewClosed -= HandleViewClosed;

        TapjoyPlugin.showOffersFailed -= HandleShowOffersFailed;

    }

    public void ShowOffers()
    {
        TapjoyPlugin.ShowOffers();
    }

    public void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable)
    {
    }

    public void SendEventFailed(TapjoyEvent tapjoyEvent, string error)
    {
    }

    public void ContentIsReady(TapjoyEvent tapjoyEvent, int status)
    {
    }

    public void ContentDidAppear(TapjoyEvent tapjoyEvent)
    {
    }

    public void ContentDidDisappear(TapjoyEvent tapjoyEvent)
    {
    }

    public void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest tapjoyEventRequest)
    {
    }
}
