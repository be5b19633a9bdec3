namespace Velvetra.Payment
{
	/// <summary>
	/// Outcome of IPaymentManager.BuyItem.
	/// </summary>
	public class PurchaseInfo
	{
	}
}
