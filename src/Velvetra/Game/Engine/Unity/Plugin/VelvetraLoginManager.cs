using UnityEngine;
using Velvetra.Device.Engine;
using Velvetra.Device.Engine.Hardware;
using Velvetra.Device.Engine.Services;

namespace Velvetra.Game.Engine.Unity.Plugin
{
	/// <summary>
	/// Signs the player in, with Facebook (the device's sign-in broker, then the services) or with
	/// a Velvetra account, and reports the result through OnLoginCompleted.
	/// </summary>
	public class VelvetraLoginManager : MonoBehaviour
	{
		public delegate void LoginCompleted(VelvetraLoginArgs args);
		public event LoginCompleted OnLoginCompleted;

		/// <summary>
		/// The login pop-up's inputs: LoginWithVelvetraID signs in with what is typed in them.
		/// </summary>
		public UIInput EmailInput;
		public UIInput PasswordInput;

		/// <summary>
		/// Uses the Facebook provider (type code 1) of the usage report's Providers.
		/// </summary>
		public void LoginWithFacebook()
		{
			VelvetraIDProvider provider = ManagerHelper.VelvetraID.Providers.Find(p => p.AuthProviderTypeCode == 1);
			if (provider == null)
			{
				Completed(false, "No Facebook provider");
				return;
			}
			ManagerHelper.Hardware.OnLoginWithBrokerCompleted += Hardware_OnLoginWithBrokerCompleted;
			ManagerHelper.Hardware.LoginWithBroker(provider);
		}

		public void LoginWithVelvetraID()
		{
			ListenToVelvetraID();
			ManagerHelper.VelvetraID.AuthenticateAsync(new AuthenticateRequest { Email = EmailInput.value, Password = PasswordInput.value });
		}

		void Hardware_OnLoginWithBrokerCompleted(object sender, NativeLoginCompletedArgs e)
		{
			ManagerHelper.Hardware.OnLoginWithBrokerCompleted -= Hardware_OnLoginWithBrokerCompleted;
			ListenToVelvetraID();
			ManagerHelper.VelvetraID.AuthenticateBroker(e.AccessToken, 1);
		}

		void ListenToVelvetraID()
		{
			ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted += VelvetraID_OnAuthenticateEmailCompleted;
			ManagerHelper.VelvetraID.OnAuthenticateError += VelvetraID_OnAuthenticateError;
		}

		void VelvetraID_OnAuthenticateEmailCompleted(object sender, AuthenticateEmailResponseArgs e)
		{
			Completed(e.IdReturnCode == 0 && ManagerHelper.VelvetraID.CurrentUser != null, e.Message);
		}

		void VelvetraID_OnAuthenticateError(object sender, AuthenticateEmailResponseArgs e)
		{
			Completed(false, e.Message);
		}

		void Completed(bool userLogged, string message)
		{
			ManagerHelper.VelvetraID.OnAuthenticateEmailCompleted -= VelvetraID_OnAuthenticateEmailCompleted;
			ManagerHelper.VelvetraID.OnAuthenticateError -= VelvetraID_OnAuthenticateError;
			if (OnLoginCompleted != null)
				OnLoginCompleted(new VelvetraLoginArgs { UserLogged = userLogged, Message = message });
		}
	}
}
