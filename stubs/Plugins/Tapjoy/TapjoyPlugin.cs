// Stand-in for the Tapjoy SDK (TapjoyPlugin, TapjoyEvent, ITapjoyEvent, TapjoyEventRequest,
// TapjoyViewType): raises the SDK's events at once. The points balance is 0
// unless a test sets TapPoints; the offer wall opens and closes with nothing earned.
using System;
using System.Collections.Generic;

public enum TapjoyViewType { OFFERWALL }

public static class TapjoyPlugin
{
    /// <summary>The user's points balance on the Tapjoy server.</summary>
    public static int TapPoints;

    public static event Action connectCallSucceeded;
    public static event Action connectCallFailed;
    public static event Action<int> getTapPointsSucceeded;
    public static event Action getTapPointsFailed;
    public static event Action<int> spendTapPointsSucceeded;
    public static event Action spendTapPointsFailed;
    public static event Action awardTapPointsSucceeded;
    public static event Action awardTapPointsFailed;
    public static event Action<int> tapPointsEarned;
    public static event Action getFullScreenAdSucceeded;
    public static event Action getFullScreenAdFailed;
    public static event Action videoAdStarted;
    public static event Action videoAdFailed;
    public static event Action videoAdCompleted;
    public static event Action<TapjoyViewType> viewOpened;
    public static event Action<TapjoyViewType> viewClosed;
    public static event Action showOffersFailed;

    public static void RequestTapjoyConnect(string appId, string secretKey)
    {
        RequestTapjoyConnect(appId, secretKey, null);
    }

    public static void RequestTapjoyConnect(string appId, string secretKey, Dictionary<string, object> flags)
    {
        if (connectCallSucceeded != null)
            connectCallSucceeded();
    }

    public static void GetTapPoints()
    {
        if (getTapPointsSucceeded != null)
            getTapPointsSucceeded(TapPoints);
    }

    /// <summary>
    /// Takes the points off the balance and reports the balance left, or fails when there are
    /// not enough.
    /// </summary>
    public static void SpendTapPoints(int points)
    {
        if (points > TapPoints)
        {
            if (spendTapPointsFailed != null)
                spendTapPointsFailed();
            return;
        }
        TapPoints -= points;
        if (spendTapPointsSucceeded != null)
            spendTapPointsSucceeded(TapPoints);
    }

    public static void ShowOffers()
    {
        if (viewOpened != null)
            viewOpened(TapjoyViewType.OFFERWALL);
        if (viewClosed != null)
            viewClosed(TapjoyViewType.OFFERWALL);
    }

    public static void AppPause()
    {
    }

    public static void AppResume()
    {
    }
}

public interface ITapjoyEvent
{
    void SendEventSucceeded(TapjoyEvent tapjoyEvent, bool contentIsAvailable);
    void SendEventFailed(TapjoyEvent tapjoyEvent, string error);
    void ContentIsReady(TapjoyEvent tapjoyEvent, int status);
    void ContentDidAppear(TapjoyEvent tapjoyEvent);
    void ContentDidDisappear(TapjoyEvent tapjoyEvent);
    void DidRequestAction(TapjoyEvent tapjoyEvent, TapjoyEventRequest request);
}

/// <summary>
/// A named placement; sending it asks Tapjoy for content, and there is none to have here.
/// </summary>
public class TapjoyEvent
{
    private readonly string name;
    private readonly ITapjoyEvent callback;

    public TapjoyEvent(string name, ITapjoyEvent callback)
    {
        this.name = name;
        this.callback = callback;
    }

    public string GetName() { return name; }

    public void EnablePreload(bool preload) { }

    public void Send()
    {
        callback.SendEventSucceeded(this, false);
    }
}

/// <summary>An action that content asks the game for; nothing waits on its completion here.</summary>
public class TapjoyEventRequest
{
    public void EventRequestCompleted() { }
}
