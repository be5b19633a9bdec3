/*
 * Sends a purchase request to OpenIAB, then waits for the library's success and failure events,
 * which this component hears only while it is enabled. BuyItem records the SKU and callback that
 * the event handlers share; a pending purchase is settled by the first matching event.
 */
using UnityEngine;
using System;
using OnePF;

/// <summary>
/// Buys store items through OpenIAB. The callback given to BuyItem runs only when the purchase is
/// paid; a failed purchase shows the failure message.
/// </summary>
public class PurchaseManager : MonoBehaviour
{
    private string m_sku;
    private Action m_onSuccess;

    void OnEnable()
    {
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
    }

    void OnDisable()
    {
        OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
    }

    public void BuyItem(string sku, Action onSuccess)
    {
        m_sku = sku;
        m_onSuccess = onSuccess;
        OpenIAB.purchaseProduct(sku);
    }

    private void OnPurchaseSucceeded(Purchase purchase)
    {
        // A success event for another SKU, or one arriving with no purchase pending, is ignored.
        if (m_onSuccess == null || purchase.Sku != m_sku)
            return;
        Action onSuccess = m_onSuccess;
        // Cleared before the call, so a repeated success event for the same SKU cannot run the
        // callback twice.
        m_onSuccess = null;
        onSuccess();
    }

    private void OnPurchaseFailed(int errorCode, string error)
    {
        Debug.Log("Purchase failed: " + errorCode + " " + error);
        // Failures with no purchase pending are only logged and show no message box.
        if (m_onSuccess == null)
            return;
        m_onSuccess = null;
        Controller.Instance.ShowMessageBox(Localization.Get("BuyFail"), Localization.Get("BuyFailMessage"), Controller.Instance.HideMessageBox);
    }
}
