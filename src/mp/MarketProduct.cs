namespace mp 
{
    /// <summary>
    /// Purchase product type values.
    /// </summary>
	public enum ProductType {
		/// <summary>
		/// A product that can be purchased only once and can be purchased again after it has been "consumed" (in other words, after it has been used and finished in some way).
		/// </summary>
		Consumable,
		/// <summary>
		/// A product that can only be purchased once and can never be purchased again. There is no concept of consuming a non-consumable product.
		/// </summary>
		NonConsumable,
		/// <summary>
		/// A product that must provide unlimited or renewable content. A subscription lets your application give users access to unlimited or renewable content for the term of the subscription. Like a one-time product, a subscription product has an initial (billed once) product price. In addition you can specify optional introductory pricing that should apply for a stated time period.
		/// </summary>
		Subscription
	}
    /// <summary>
    /// Different possible message status.
    /// </summary>
    public enum MessageStatus
    {
        /// <summary>
        /// The product has not been sent yet.
        /// </summary>
        NotSent,
        /// <summary>
        /// The product is being processing.
        /// </summary>
        Pending,
        /// <summary>
        /// The product has been correctly charged.
        /// </summary>
        Billed,
        /// <summary>
        /// The product processing has failed.
        /// </summary>
        Failed
    };
}
