namespace Velvetra.Device.Engine.Services
{
    using System;

    /// <summary>
    /// Result of a pre-authorization status request, including the account details when the service
    /// returns them.
    /// </summary>
    public class GetPreAuthTokenStatusArgs : EventArgs
    {
        #region Properties
        public IdReturnCode IdReturnCode { get; set; }
        public string PreAuthToken { get; set; }
        public string AuthToken { get; set; }
        public string Message { get; set; }
        public string ServicesVersion { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// VelvetraIdInfo is a public field rather than a property; it is filled by
        /// GetPreAuthStatus.
        /// </summary>
        public VelvetraIDInfo VelvetraIdInfo;
        #endregion Properties
    }
}
