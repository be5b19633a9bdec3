/*
 * Requests a consumable gem purchase through MpUtils and hands the result to a caller. BuyGems
 * stores the callback and sends the request. Start enables payment broadcasts, and each Update
 * polls for a broadcast id whose payment response goes to that callback.
 */
using UnityEngine;
using System;
using mp;
using Velvetra.Game.CaveCoasterScore;

public class FortumoPayment : MonoBehaviour 
{
	public string serviceID;
	public string inAppSecret;
	public string secret;

	private string m_message = "Retorno";
	private Action<PaymentResponse> m_onPaymentCompleted;
	public static FortumoPayment Instance;

	public void Start()
	{
		Instance = this;
		MpUtils.EnablePaymentBroadcast("com.Velvetra.CaveCoaster.permissions.PAYMENT_BROADCAST");
	}
	
	void Update()
	{
		PollBroadcastMessages();
	}
	
	void PollBroadcastMessages()
	{
		long id = MpUtils.PullBroadcastMessageId();
		if(id > 0)
		{
			MpUtils.QueryPaymentResponse(id, response => {
				m_onPaymentCompleted(response);
			});
		}
	}

	public void BuyGems(Action<PaymentResponse> onPaymentCompleted)
	{
		// Only the latest callback is kept, so a second BuyGems call before a response arrives
		// replaces the first.
		this.m_onPaymentCompleted = onPaymentCompleted;
		MpUtils.MakePayment(new PaymentRequest
		                    {
			serviceId = serviceID,
			appSecret = inAppSecret,
			productName = "Gems",
			displayString = "Big Gems",
			productType = ProductType.Consumable,
		});
	}
}
