using Velvetra.Device.Engine.Hardware;
namespace Velvetra.Device.Engine.Unity.Hardware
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
        /// Logins the with facebook.
        /// </summary>
        /// <param name='scope'>
        /// It sets the privacy of the information requested to the user.
        /// </param>
        void LoginWithFacebook(string scope);
    }
}
