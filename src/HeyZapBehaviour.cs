/*
 * Sets the static instance and starts the Heyzap ads SDK in Awake, keeping the object across scene
 * loads; ShowAd then shows an interstitial under the "default" tag.
 */
using UnityEngine;

public class HeyZapBehaviour : MonoBehaviour
{
	public static HeyZapBehaviour instance = null;
	private GameObject m_gameObject;

	public void Awake()
	{
		instance = this;
        HeyzapAdsAndroid.start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
		m_gameObject = gameObject;
		DontDestroyOnLoad(gameObject);
	}

    public void ShowAd()
    {
        HZInterstitialAd.show("default");
    }

	public void Close()
	{
	}
}
