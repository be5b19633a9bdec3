/*
 * Logs every Chartboost impression callback. For the More Apps screen, it also turns off every
 * BoxCollider found at startup while that screen is shown, and turns them back on when the screen
 * closes or fails to load. OnEnable and OnDisable attach and detach the same handler set on the
 * static Chartboost events. Start takes the snapshot of colliders that the More Apps handlers
 * later switch. OpenMoreGames is the entry point: it asks the SDK to cache and then show More Apps
 * at the default location, and the SDK's later callbacks then drive the collider toggling.
 */
using System.Diagnostics;

using UnityEngine;
using ChartboostSDK;

public class ChartboostMoreGames : MonoBehaviour
{
    /// <summary>
    /// Snapshot of the scene's BoxColliders, taken once in Start. Colliders created or activated
    /// afterwards are not in it. It is null until Start has run, so the More Apps handlers rely on
    /// Start having happened before any of them fires.
    /// </summary>
    private BoxCollider[] m_colliders;

    void Start()
    {
        // FindObjectsOfType returns only active objects, so any BoxCollider that is inactive at
        // this moment is never toggled by the More Apps handlers.
        m_colliders = GetAllColliders();
    }

    /// <summary>
    /// The Chartboost events are static, so each += here needs a matching -= in OnDisable. A
    /// handler left attached would keep this component referenced and keep being invoked after it
    /// is disabled or destroyed.
    /// </summary>
    void OnEnable()
    {
        // Listen to all impression-related events
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += didDismissInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
        Chartboost.didCacheInterstitial += didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
        Chartboost.didDismissMoreApps += didDismissMoreApps;
        Chartboost.didCloseMoreApps += didCloseMoreApps;
        Chartboost.didClickMoreApps += didClickMoreApps;
        Chartboost.didCacheMoreApps += didCacheMoreApps;
        Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
        Chartboost.didDisplayMoreApps += didDisplayMoreApps;
        Chartboost.didFailToRecordClick += didFailToRecordClick;
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
        Chartboost.didCacheInPlay += didCacheInPlay;
        Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
        Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
        Chartboost.willDisplayVideo += willDisplayVideo;
    }

    /// <summary>
    /// Detaches exactly the set attached in OnEnable. When an event is added or removed, both lists
    /// have to change together.
    /// </summary>
    void OnDisable()
    {
        // Remove all listeners
        Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial -= didDismissInterstitial;
        Chartboost.didCloseInterstitial -= didCloseInterstitial;
        Chartboost.didClickInterstitial -= didClickInterstitial;
        Chartboost.didCacheInterstitial -= didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
        Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
        Chartboost.didFailToLoadMoreApps -= didFailToLoadMoreApps;
        Chartboost.didDismissMoreApps -= didDismissMoreApps;
        Chartboost.didCloseMoreApps -= didCloseMoreApps;
        Chartboost.didClickMoreApps -= didClickMoreApps;
        Chartboost.didCacheMoreApps -= didCacheMoreApps;
        Chartboost.shouldDisplayMoreApps -= shouldDisplayMoreApps;
        Chartboost.didDisplayMoreApps -= didDisplayMoreApps;
        Chartboost.didFailToRecordClick -= didFailToRecordClick;
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
        Chartboost.didCacheInPlay -= didCacheInPlay;
        Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;
        Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
        Chartboost.willDisplayVideo -= willDisplayVideo;
    }

    #region Interstitial delegate methods

    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
        UnityEngine.Debug.Log(string.Format("didFailToLoadInterstitial: {0} at location {1}", error, location));
    }

    void didDismissInterstitial(CBLocation location)
    {
        UnityEngine.Debug.Log("didDismissInterstitial: " + location);
    }

    void didCloseInterstitial(CBLocation location)
    {
        UnityEngine.Debug.Log("didCloseInterstitial: " + location);
    }

    void didClickInterstitial(CBLocation location)
    {
        UnityEngine.Debug.Log("didClickInterstitial: " + location);
    }

    void didCacheInterstitial(CBLocation location)
    {
        UnityEngine.Debug.Log("didCacheInterstitial: " + location);
    }

    /// <summary>
    /// The bool returned is the SDK's answer for whether to go ahead. Returning true here lets
    /// every interstitial request display.
    /// </summary>
    bool shouldDisplayInterstitial(CBLocation location)
    {
        UnityEngine.Debug.Log("shouldDisplayInterstitial: " + location);
        return true;
    }

    void didDisplayInterstitial(CBLocation location)
    {
        UnityEngine.Debug.Log("didDisplayInterstitial: " + location);
    }

    #endregion

    #region MoreApps delegate methods

    /// <summary>
    /// Colliders are restored on a failed load as well as on close, so both ways a More Apps
    /// attempt can end put the scene's BoxColliders back on.
    /// </summary>
    void didFailToLoadMoreApps(CBLocation location, CBImpressionError error)
    {
        UnityEngine.Debug.Log(string.Format("didFailToLoadMoreApps: {0} at location: {1}", error, location));
        EnableDisableColliders(true);
    }

    /// <summary>
    /// Dismiss only logs. Restoring the colliders is left to didCloseMoreApps and
    /// didFailToLoadMoreApps.
    /// </summary>
    void didDismissMoreApps(CBLocation location)
    {
        UnityEngine.Debug.Log(string.Format("didDismissMoreApps at location: {0}", location));
    }

    void didCloseMoreApps(CBLocation location)
    {
        UnityEngine.Debug.Log(string.Format("didCloseMoreApps at location: {0}", location));
        EnableDisableColliders(true);
    }

    void didClickMoreApps(CBLocation location)
    {
        UnityEngine.Debug.Log(string.Format("didClickMoreApps at location: {0}", location));
    }

    void didCacheMoreApps(CBLocation location)
    {
        UnityEngine.Debug.Log(string.Format("didCacheMoreApps at location: {0}", location));
    }

    bool shouldDisplayMoreApps(CBLocation location)
    {
        // Returning true lets every More Apps request display, which in turn leads to
        // didDisplayMoreApps disabling the colliders.
        UnityEngine.Debug.Log(string.Format("shouldDisplayMoreApps at location: {0}", location));
        return true;
    }

    void didDisplayMoreApps(CBLocation location)
    {
        UnityEngine.Debug.Log("didDisplayMoreApps: " + location);
        // The snapshot colliders stay off from here until didCloseMoreApps or
        // didFailToLoadMoreApps passes true.
        EnableDisableColliders(false);
    }

    #endregion

    #region RewardedVideo delegate methods

    void didFailToRecordClick(CBLocation location, CBImpressionError error)
    {
        UnityEngine.Debug.Log(string.Format("didFailToRecordClick: {0} at location: {1}", error, location));
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        UnityEngine.Debug.Log(string.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
    }

    void didDismissRewardedVideo(CBLocation location)
    {
        UnityEngine.Debug.Log("didDismissRewardedVideo: " + location);
    }

    void didCloseRewardedVideo(CBLocation location)
    {
        UnityEngine.Debug.Log("didCloseRewardedVideo: " + location);
    }

    void didClickRewardedVideo(CBLocation location)
    {
        UnityEngine.Debug.Log("didClickRewardedVideo: " + location);
    }

    void didCacheRewardedVideo(CBLocation location)
    {
        UnityEngine.Debug.Log("didCacheRewardedVideo: " + location);
    }

    bool shouldDisplayRewardedVideo(CBLocation location)
    {
        UnityEngine.Debug.Log("shouldDisplayRewardedVideo: " + location);
        return true;
    }

    /// <summary>
    /// The reward amount the SDK reports is only logged; nothing is granted to the player in this
    /// handler.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        UnityEngine.Debug.Log(string.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
    }

    void didDisplayRewardedVideo(CBLocation location)
    {
        UnityEngine.Debug.Log("didDisplayRewardedVideo: " + location);
    }

    #endregion

    #region InPlay delegate methods

    void didCacheInPlay(CBLocation location)
    {
        UnityEngine.Debug.Log("didCacheInPlay called: " + location);
    }

    void didFailToLoadInPlay(CBLocation location, CBImpressionError error)
    {
        UnityEngine.Debug.Log(string.Format("didFailToLoadInPlay: {0} at location: {1}", error, location));
    }

    /// <summary>
    /// This callback carries no location, unlike the others, so its log line has none.
    /// </summary>
    void didPauseClickForConfirmation()
    {
        UnityEngine.Debug.Log("didPauseClickForConfirmation called");
    }

    void willDisplayVideo(CBLocation location)
    {
        UnityEngine.Debug.Log("willDisplayVideo: " + location);
    }

    #endregion

    public void OpenMoreGames()
    {
        // A cache and then a show are requested at the same CBLocation.Default. Nothing here waits
        // for didCacheMoreApps, so the show call is issued whether or not caching has finished.
        Chartboost.cacheMoreApps(CBLocation.Default);
        Chartboost.showMoreApps(CBLocation.Default);
    }

    #region Helpers

    private BoxCollider[] GetAllColliders()
    {
        // Called only from Start, so the scene-wide search runs once and every later toggle reuses
        // its result.
        return FindObjectsOfType<BoxCollider>();
    }

    private void EnableDisableColliders(bool enable)
    {
        // Sets enabled on each collider in the snapshot in index order. For example, with three
        // colliders and enable false, indices 0, 1 and 2 are all switched off.
        int length = m_colliders.Length;
        for (int count = 0; count < length; count++)
        {
            m_colliders[count].enabled = enable;
        }
    }

    #endregion
}
