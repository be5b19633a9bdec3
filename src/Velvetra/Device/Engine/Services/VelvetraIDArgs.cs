/*
 * Event arguments for three account-service replies: a sign-in, an account creation and an order
 * creation. Their return codes are plain ints rather than IdReturnCode, whose RC_SUCCESS is 0.
 */
namespace Velvetra.Device.Engine.Services
{
    using System;

    /// <summary>
    /// Result of a sign-in; VelvetraIDInfo is set only on success.
    /// </summary>
    public class AuthenticateEmailResponseArgs : EventArgs
    {
        /// <summary>
        /// VelvetraLoginManager reports success only when this is 0 and a CurrentUser is also set.
        /// </summary>
        public int IdReturnCode { get; set; }
        public string Message { get; set; }
        public string VelvetraIdKey { get; set; }
        /// <summary>
        /// A DateTime value, so it reads as DateTime.MinValue when a reply leaves it unset.
        /// </summary>
        public DateTime AuthExpiration { get; set; }
        public bool IsProductRequiredPassword { get; set; }
        public VelvetraIDInfo VelvetraIDInfo { get; set; }
    }

    public class CreateVelvetraIDArgs : EventArgs
    {
        public int IdReturnCode { get; set; }
        public string Message { get; set; }
        public string VelvetraIdKey { get; set; }
        public string AuthToken { get; set; }
    }

    public class CreateOrderResponseArgs : EventArgs
    {
        public int ReturnCode { get; set; }
        public string EvritroPayOrderKey { get; set; }
    }
}
