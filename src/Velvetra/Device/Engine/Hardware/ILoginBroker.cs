namespace Velvetra.Device.Engine.Hardware
{
    /// <summary>
	/// Error delegate with the event needed for login with facebook.
    /// </summary>
    public delegate void LoginWithFacebookCompleted(object sender, FacebookLoginArgs e);

    /// <summary>
	/// Interface for a login broker which is the object that abstracts the communication to a identity provider, might have a payment broker too.
    /// </summary>
    public interface ILoginBroker
    {
        /// <summary>
        /// Occurs when the login with facebook had finished.
        /// This event is fired when a login with the identity provider had finished.
        /// </summary>
        event LoginWithFacebookCompleted OnLoginWithFacebookCompleted;
        /// <summary>
		/// Logins with facebook.
        /// </summary>
		/// <param name='scope'>
		/// It sets the privacy of the information requested to the user.
		/// </param>
        void LoginWithFacebook(string scope);  
        /// <summary>
		/// Request payment.
        /// </summary>
		/// <param name="productID" >
		/// Product intifier.
		/// </param>
        void RequestPayment(string productID);
        /// <summary>
		/// Initializes the In App Purchases.
        /// </summary>
		/// <param name="productIDs" >
		/// Product identifiers.
		/// </param>
        void InitializeInAppPurchases(string productIDs);
        /// <summary>
        /// Requests the product information.
        /// </summary>
        void RequestProductInfo();
    }
}
