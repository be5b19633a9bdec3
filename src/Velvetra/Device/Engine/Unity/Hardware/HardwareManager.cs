/*
 * Adapts Unity's device APIs (SystemInfo, Application, Handheld) to the engine's hardware
 * interface and passes login and in-app purchase requests to an injected login broker. A broker
 * login subscribes a handler to the broker's Facebook completion event and then starts the login.
 * When the broker reports completion, the handler unsubscribes itself and raises
 * OnLoginWithBrokerCompleted with the broker's access token. The purchase methods pass their
 * arguments straight to Broker.
 */
using System;
using Velvetra.Device.Engine.Hardware;
using Velvetra.Device.Engine.Services;
using UnityEngine;

namespace Velvetra.Device.Engine.Unity.Hardware
{
    public class HardwareManager: IHardwareManager
    {
        private LoginWithNativeAccountCompleted _loginNativeCompleted;
        /// <summary>
        /// Backing delegate for OnLoginWithBrokerCompleted; it is invoked only from the broker's
        /// Facebook completion handler below.
        /// </summary>
        private LoginWithBrokerCompleted _loginBrokerCompleted;
        private string _deviceString = string.Empty;

        public DeviceOrientation CurrentOrientation { get; set; }

        public HardwareManager(Engine.Hardware.ILoginBroker broker)
        {
            Broker = broker;
        }

        #region IHardwareManager Members
        public event LoginWithNativeAccountCompleted OnLoginWithNativeAccountCompleted
        {
            add { _loginNativeCompleted += value; }
            remove { _loginNativeCompleted -= value; }
        }

        public event LoginWithBrokerCompleted OnLoginWithBrokerCompleted
        {
            add { _loginBrokerCompleted += value; }
            remove { _loginBrokerCompleted-=value; }
        }

        public string ID
        {
            get
            {
                return SystemInfo.deviceUniqueIdentifier;
            }
            set
            {
               _deviceString = value;
            }
        }
        
        public string DeviceLanguage
        {
            get
            {
                // Maps the name of Unity's SystemLanguage value to a culture tag: "Portuguese"
                // gives "pt-BR", and every other language, such as English or Spanish, gives
                // "en-US".
                return Application.systemLanguage.ToString().Equals("Portuguese") ? "pt-BR" : "en-US";
            }
        }

        public int DeviceBatteryPercentage
        {
            get { return 0; }
        }

        public string DeviceSystemVersion
        {
            get
            {
                return SystemInfo.operatingSystem;
            }
        }

        public void OpenUriInBrowser(string uri)
        {
            Application.OpenURL(uri);
        }

        public void LoginWithNativeAccount()
        {
            throw new NotSupportedException();
        }

        public void LoginWithNativeAccount(string scope)
        {
            throw new NotSupportedException();
        }

        public void LoginWithBroker(VelvetraIDProvider provider)
        {
            // Only type code 1 starts a login. Any other code, or a null Broker, returns without
            // raising any completion event.
            if (provider.AuthProviderTypeCode == 1)
            {
                if (Broker != null)
                {
                    // The handler is attached for each login and removes itself when it runs, so a
                    // finished login does not fire again on the next one.
                    Broker.OnLoginWithFacebookCompleted += new Engine.Hardware.LoginWithFacebookCompleted(_broker_OnLoginWithFacebookCompleted);
                    Broker.LoginWithFacebook(provider.Scope);
                }
            }
        }

        public void StartVibrate(long milliseconds)
        {
            Handheld.Vibrate();
        }

        public void OpenStore(string uri)
        {
            Application.OpenURL(uri);
        }

        #endregion

        void _broker_OnLoginWithFacebookCompleted(object sender, FacebookLoginArgs e)
        {
            // Unsubscribing before raising the event means one broker completion produces one
            // OnLoginWithBrokerCompleted call per subscription made.
            Broker.OnLoginWithFacebookCompleted -= _broker_OnLoginWithFacebookCompleted;

            if (_loginBrokerCompleted != null)
            {
                // LoginOK is set to true on every completion, and the access token is taken
                // unchanged from the broker's FacebookLoginArgs.
                _loginBrokerCompleted(this, new NativeLoginCompletedArgs() { LoginOK = true, AccessToken = e.AccessToken });
            }
        }

        public bool IsTablet
        {
            get { return true; }
        }

        public Engine.Hardware.ILoginBroker Broker { get; set; }

        public void CloseApplication()
        {
            Application.Quit();
        }

        #region RegisterMethods

        /// <summary>
        /// The purchase methods call Broker with no null check, so a broker must be passed to the
        /// constructor or set on Broker before any of them is called.
        /// </summary>
        public void InitializeInAppPurchases(string productIDs)
        {
            Broker.InitializeInAppPurchases(productIDs);
        }

        public void RequestPayment(string productID)
        {
          Broker.RequestPayment(productID);
        }

        public void RequestProductInfo()
        {
      	  Broker.RequestProductInfo();
        }
        #endregion
    }
}
