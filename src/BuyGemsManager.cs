/*
 * Drives the gem store screen. It polls network reachability every two seconds to enable the
 * free-gems button, and sends each pack button to an in-app purchase by tier. It also handles
 * carrier-billing results from FortumoPayment. Either kind of successful purchase adds Big Gems to
 * the loaded player data, saves it, removes ads and records a transaction with the analytics
 * manager.
 */
using UnityEngine;
using OnePF;
using mp;
using System;
using Velvetra.Game.CaveCoasterScore;

public class BuyGemsManager : MonoBehaviour
{
    private PurchaseManager m_purchaseManager;

	public UIButton freeGems;

	public const string ServiceID = "YOUR_SERVICE_ID";
	public const string AplicationSecret = "YOUR_APPLICATION_SECRET";
	public const string Secret = "YOUR_SECRET";

    public void Start()
    {
        // Schedules the first check; CheckNetwork then reschedules itself every two seconds, so
        // polling repeats indefinitely.
        Invoke("CheckNetwork", 0);

        m_purchaseManager = FindObjectOfType<PurchaseManager>();
        OpenIAB.queryInventory();
    }

    public void CheckNetwork()
    {
		freeGems.isEnabled = Application.internetReachability != NetworkReachability.NotReachable;
		Invoke("CheckNetwork", 2);
    }

    public void SmallPackClick()
    {
        BuyGemByTier(IAPSkus.Itens.gem_tier_01);
    }

    private void BuyGemByTier(IAPSkus.Itens item)
    {
        Debug.Log("CHEGOU ATEH AQUI!!!!!!!!!!!!!!!!!!");
        // The gem grant, the save and the analytics all live in the callback passed to BuyItem, so
        // nothing is credited unless PurchaseManager invokes it.
        m_purchaseManager.BuyItem(item.ToString(), () =>
        {
            Debug.Log("M****************************************************************************************************************************************************");
            PlayerPrefs.SetString("RemoveAds", "Done");
            // The price in cents.
            int value = (int)Math.Round(IAPSkus.GEMS_PRICE_EN[item] * 100);
            Player.LoadedData.BigGems += IAPSkus.GEMS_TIERS[item];
            Controller.Instance.SaveUserData(Player.LoadedData);
            Controller.RemoveAds();
            // value is the price in cents, so a price of 1.99 becomes 199 after Math.Round; the
            // tier's gem count is sent alongside it.
            Velvetra.CaveCoaster.Velvetra.Game.CaveCoaster.Assets.Scripts.DeltaDNA.AnalyticsManager.Instance.TransactionAnalytics(item.ToString(), 
             "GOOGLE",
              "PURCHASE", 
            item.ToString(), 
            "consumable",
            IAPSkus.GEMS_TIERS[item],
            value,
            "Big Gems");
        });
    }

    public void MediumPackClick()
    {
        BuyGemByTier(IAPSkus.Itens.gem_tier_02);
    }

    public void LargePackClick()
    {
        BuyGemByTier(IAPSkus.Itens.gem_tier_03);
    }

    public void VeryLargePackClick()
    {
        BuyGemByTier(IAPSkus.Itens.gem_tier_04);
    }

    public void BuyWithCredits()
    {
        // Starts a carrier-billing purchase; the outcome is delivered to callback.
        FortumoPayment.Instance.BuyGems(callback);         
    }

    private void callback(PaymentResponse obj)
    {
        Debug.Log("Callback!!!! " + obj.billingStatus);
        // Only Billed grants gems and only Failed informs the user. NotSent and Pending do
        // nothing, so a pending payment shows no feedback here.
        switch (obj.billingStatus)
        {
            case MessageStatus.NotSent:
                break;
            case MessageStatus.Pending:                
                break;
            case MessageStatus.Billed:
                // Gems are credited in the action passed to ShowMessageBox, not directly on the
                // Billed status, so the grant depends on that action being invoked.
                Controller.Instance.ShowMessageBox(Localization.Get("BuyGemsCompleted"), string.Format(Localization.Get("BuyGemsMessage"), obj.creditAmountAsInt), () =>
                 {
                     Controller.RemoveAds();                    
                     Player.LoadedData.BigGems += obj.creditAmountAsInt;
                     Controller.Instance.SaveUserData(Player.LoadedData);
                     Controller.Instance.HideMessageBox();
                     PlayerPrefs.SetString("RemoveAds", "Done");
                     // priceAmount goes through int.Parse, so it must be a whole-number string; a
                     // value such as "1.50" throws a FormatException inside the action.
                     Velvetra.CaveCoaster.Velvetra.Game.CaveCoaster.Assets.Scripts.DeltaDNA.AnalyticsManager.Instance.TransactionAnalytics(obj.productName, 
                     "GOOGLE",
                      "PREMIUM_GRIND", 
                    obj.productName, 
                    "consumable",
                    obj.creditAmountAsInt,
                    int.Parse(obj.priceAmount),
                    obj.creditName);
                 });
                break;
            case MessageStatus.Failed:
                Controller.Instance.ShowMessageBox(Localization.Get("BuyFail"), Localization.Get("BuyFailMessage"), () =>
                {
                    Controller.Instance.HideMessageBox();
                    
                });
                break;
            default:
                break;
        }
    }

    public void CancelClick()
    {
        // Closing is handed to the first StoreTransitionsManager found in the scene.
        FindObjectOfType<StoreTransitionsManager>().CloseStore();
    }

	private static System.Action mq;

	private string _interstitialAdUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

	public void GetFreeGems()
	{
	}
}
