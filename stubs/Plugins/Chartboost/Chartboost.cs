// Stand-in for the Chartboost SDK (ChartboostSDK): records the calls and raises the SDK's events.
// With no device there is no screen to look at, so a shown More Apps screen is dismissed and
// closed straight after it is displayed. Without a connection More Apps fails to load.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string name;

        private CBLocation(string name) { this.name = name; }

        public override string ToString() { return name; }
    }

    /// <summary>Why an impression failed; this stand-in fails only without a connection.</summary>
    public enum CBImpressionError { InternetUnavailable }

    public static class Chartboost
    {
        /// <summary>Every call, as "method location".</summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Only the More Apps events are ever raised here, and didClickMoreApps is not among them;
        /// the real SDK also raises the interstitial, rewarded video and In-Play events.
        /// </summary>
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
        public static event Action<CBLocation> didDismissMoreApps;
        public static event Action<CBLocation> didCloseMoreApps;
        public static event Action<CBLocation> didClickMoreApps;
        public static event Action<CBLocation> didCacheMoreApps;
        public static event Func<CBLocation, bool> shouldDisplayMoreApps;
        public static event Action<CBLocation> didDisplayMoreApps;
        public static event Action<CBLocation, CBImpressionError> didFailToRecordClick;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action<CBLocation> didCacheInPlay;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;
        public static event Action didPauseClickForConfirmation;
        public static event Action<CBLocation> willDisplayVideo;

        /// <summary>
        /// didCacheMoreApps fires before this call returns, with nothing downloaded; the real SDK
        /// raises it only after it has fetched the screen.
        /// </summary>
        public static void cacheMoreApps(CBLocation location)
        {
            Calls.Add("cacheMoreApps " + location);
            if (FailedOffline(location))
                return;
            if (didCacheMoreApps != null)
                didCacheMoreApps(location);
        }

        /// <summary>
        /// Shows the screen unless a shouldDisplayMoreApps listener says no.
        /// </summary>
        public static void showMoreApps(CBLocation location)
        {
            Calls.Add("showMoreApps " + location);
            if (FailedOffline(location))
                return;
            if (shouldDisplayMoreApps != null)
                foreach (Func<CBLocation, bool> should in shouldDisplayMoreApps.GetInvocationList())
                    if (!should(location))
                        return;
            if (didDisplayMoreApps != null)
                didDisplayMoreApps(location);
            if (didDismissMoreApps != null)
                didDismissMoreApps(location);
            if (didCloseMoreApps != null)
                didCloseMoreApps(location);
        }

        private static bool FailedOffline(CBLocation location)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
                return false;
            if (didFailToLoadMoreApps != null)
                didFailToLoadMoreApps(location, CBImpressionError.InternetUnavailable);
            return true;
        }
    }
}
