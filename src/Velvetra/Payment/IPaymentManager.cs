/*
 * Payment contract with awake, start and destroy steps, purchase restore, and buying an item by
 * SKU with a PurchaseInfo callback.
 */
using System;
using UnityEngine;

namespace Velvetra.Payment
{
	public interface IPaymentManager
	{	
		void AwakePayment();

		void StartPayment();

		void DestroyPayment();
		
		void RestorePurchases();
		
		void BuyItem(string sku, Action<PurchaseInfo> callback);
	}
}
