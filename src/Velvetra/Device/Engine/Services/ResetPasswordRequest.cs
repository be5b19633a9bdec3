namespace Velvetra.Device.Engine.Services
{
    using Velvetra.Device.Engine.Core;

    /// <summary>
    /// Input for a password reset, identified only by email.
    /// </summary>
    public class ResetPasswordRequest
    {
        #region Properties
        public string Email { get; set; }
        #endregion Properties
    }
}
