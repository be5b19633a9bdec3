/*
 * Holds only the email address for a password reset request.
 */
namespace Velvetra.Device.Engine.Services
{

    public class ResetPasswordRequest
    {
        #region Properties
        public string Email { get; set; }
        #endregion Properties
    }
}
