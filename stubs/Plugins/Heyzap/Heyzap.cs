// Stand-in for the Heyzap SDK (HeyzapAdsAndroid, HeyzapAds, HZInterstitialAd): records the calls.
using System.Collections.Generic;

public static class HeyzapAds
{
    public const int FLAG_NO_OPTIONS = 0;

    /// <summary>Every call, as "method argument".</summary>
    public static readonly List<string> Calls = new List<string>();
}

public static class HeyzapAdsAndroid
{
    public static void start(string publisherId, int options)
    {
        HeyzapAds.Calls.Add("start " + publisherId);
    }
}

public static class HZInterstitialAd
{
    public static void show(string tag)
    {
        HeyzapAds.Calls.Add("show " + tag);
    }
}
