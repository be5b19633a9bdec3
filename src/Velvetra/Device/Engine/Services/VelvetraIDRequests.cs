/*
 * Plain input objects for signing in, creating an account and sending feedback. They only hold
 * values and check nothing, so any field may be null.
 */
namespace Velvetra.Device.Engine.Services
{
    /// <summary>
    /// Input for an e-mail sign-in; the password may be left empty.
    /// </summary>
    public class AuthenticateRequest
    {
        /// <summary>
        /// VelvetraLoginManager fills Email and Password from the text of its two input fields.
        /// </summary>
        public string Email { get; set; }
        public string Password { get; set; }
    }

    public class CreateVelvetraIDRequest
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string Username { get; set; }
    }

    public class SubmitFeedbackRequest
    {
        public string VelvetraIDKey { get; set; }
        public string AuthToken { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string Text { get; set; }
        public int FeedbackTypeCode { get; set; }
    }
}
