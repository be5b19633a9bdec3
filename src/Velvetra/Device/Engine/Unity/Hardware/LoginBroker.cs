using System;
using Velvetra.Device.Engine.Hardware;

namespace Velvetra.Device.Engine.Unity.Hardware
{
    /// <summary>
    /// Stand-in of the native sign-in broker (the Facebook SDK and the store behind
    /// HardwareManager.Broker). It gives an access token only when LoginWithFacebook asks for one;
    /// there is no store on this machine, so nothing is ever bought.
    /// </summary>
    public class LoginBroker : Engine.Hardware.ILoginBroker
    {
        public event Engine.Hardware.LoginWithFacebookCompleted OnLoginWithFacebookCompleted;

        public void LoginWithFacebook(string scope)
        {
            if (OnLoginWithFacebookCompleted != null)
            {
                OnLoginWithFacebookCompleted(this, new FacebookLoginArgs { AccessToken = Guid.NewGuid().ToString("N") });
            }
        }

        public void RequestPayment(string productID)
        {
        }

        public void InitializeInAppPurchases(string productIDs)
        {
        }

        public void RequestProductInfo()
        {
        }
    }
}
