/*
 * Event data for a password reset result: an integer return code and a message.
 */
namespace Velvetra.Device.Engine.Services
{
    using System;

    public class ResetPasswordArgs: EventArgs
    {
        #region Properties
        public int IdReturnCode { get; set; }

        public string Message { get; set; }
        #endregion Properties
    }
}
