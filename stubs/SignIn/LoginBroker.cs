// Stand-in of the native sign-in broker (the Facebook SDK and the store behind
// HardwareManager.Broker), compiled into the game. It gives an access token only when
// LoginWithFacebook asks for one, the same one on the same device (as a cached token is); there is
// no store on this machine, so nothing is ever bought.
using UnityEngine;
using Velvetra.Device.Engine.Hardware;

namespace Velvetra.Device.Engine.Unity.Hardware
{
    public class LoginBroker : Engine.Hardware.ILoginBroker
    {
        public event Engine.Hardware.LoginWithFacebookCompleted OnLoginWithFacebookCompleted;

        public void LoginWithFacebook(string scope)
        {
            if (OnLoginWithFacebookCompleted != null)
            {
                OnLoginWithFacebookCompleted(this, new FacebookLoginArgs { AccessToken = "fb" + SystemInfo.deviceUniqueIdentifier });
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
