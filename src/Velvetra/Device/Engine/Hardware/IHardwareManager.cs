using System;

namespace Velvetra.Device.Engine.Hardware
{
    /// <summary>
    /// Login with native account method that defines an event for return the result of the operation.
    /// </summary>
    public delegate void LoginWithNativeAccountCompleted(object sender, NativeLoginCompletedArgs e);
    
    /// <summary>
    /// Login with broker method that defines an event for return the result of the operation.
    /// </summary>
    public delegate void LoginWithBrokerCompleted(object sender, NativeLoginCompletedArgs e);

    /// <summary>
    /// Provides native execution capabilities for the platform.
    /// This interface defines a series of methods needed for manipulate the mobile device, where the user will be able to open the app, login with his velvetra account and purchase items.
    /// </summary>
    public interface IHardwareManager
    {
        /// <summary>
        /// Occurs when login with native account completed.
        /// </summary>
        event LoginWithNativeAccountCompleted OnLoginWithNativeAccountCompleted;
        /// <summary>
        /// Occurs when login with broker completed.
        /// </summary>
        event LoginWithBrokerCompleted OnLoginWithBrokerCompleted;
        /// <summary>
        /// Gets or sets the current orientation of the device.
        /// </summary>
        DeviceOrientation CurrentOrientation { get; set; }

        /// <summary>
        /// Gets or sets the identifier for the device.
        /// </summary>
        string ID { get; set; }
        /// <summary>
        /// Returns true if the running device is a tablet.
        /// </summary>
        bool IsTablet { get; }
        /// <summary>
        /// Returns a string containing the language configuration of the device in ISO 639-1 format, example "en", "sp", etc.
        /// </summary>
        string DeviceLanguage { get; }
        /// <summary>
        /// Closes the application.
        /// </summary>
        void CloseApplication ();
        /// <summary>
        /// Opens an Uri in a browser.
        /// </summary>
        /// <param name='uri'>
        /// Uri to open.
        /// </param>
        void OpenUriInBrowser(string uri);
        /// <summary>
        /// Opens an Uri in the store.
        /// </summary>
        /// <param name='uri'>
        /// Uri to open.
        /// </param>
        void OpenStore(string uri);
        /// <summary>
        /// Gets for the device battery level in percentage.
        /// </summary>
        int DeviceBatteryPercentage { get; }
        /// <summary>
        /// Gets for the device system version.
        /// </summary>
        string DeviceSystemVersion { get; }
        /// <summary>
		/// Logins the with Native Account.
        /// </summary>
		/// <param name='scope'>
		/// It sets the privacy of the information requested to the user.
		/// </param>
        void LoginWithNativeAccount(string scope);  
        /// <summary>
		/// Logins with broker provided.
        /// </summary>
		/// <param name='provider'>
		/// Identity provider in use.
		/// </param>
        void LoginWithBroker(Services.VelvetraIDProvider provider);  
        /// <summary>
        /// Initialize the in app purchases with the specified productIDs.
        /// </summary>
        /// <param name="productIDs">Product intifiers joined with ;.</param>
        void InitializeInAppPurchases (string productIDs);

        /// <summary>
        /// Requests the product information.
        /// </summary>
        void RequestProductInfo();
        /// <summary>
        /// Vibration of the device.
        /// </summary>
        /// <param name="milliseconds">Vibration duration in milliseconds.</param>
        void StartVibrate(long milliseconds);
        /// <summary>
        /// This resolves to ILoginBroker in Velvetra.Device.Engine.Hardware, not the one of the same
        /// name in Velvetra.Device.Engine.Unity.Hardware. The Unity interface only offers
        /// LoginWithFacebook, while this one also declares RequestPayment, InitializeInAppPurchases
        /// and RequestProductInfo, matching the members of this interface. Both namespaces declare
        /// a delegate named LoginWithFacebookCompleted and an interface named ILoginBroker. A file
        /// that imports both namespaces must qualify these names, or the compiler reports them as
        /// ambiguous. Product identifiers for purchase setup are one string joined with semicolons,
        /// for example "gems;coins" for two products. Keep that separator consistent when the
        /// string is built for this manager or for a broker.
        /// </summary>
        ILoginBroker Broker { get; set; }
        /// <summary>
        /// Request payment.
        /// </summary>
        /// <param name="productID">Product ID.</param>
        void RequestPayment(string productID);
    }
}
