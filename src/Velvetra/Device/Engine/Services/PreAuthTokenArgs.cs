namespace Velvetra.Device.Engine.Services
{
    using System;

    /// <summary>
    /// Result of a pre-authorization token request; on a network error IdReturnCode is -1, Message
    /// the error text and the other fields stay null.
    /// </summary>
    public class PreAuthTokenArgs: EventArgs
    {
        #region Properties
        public IdReturnCode IdReturnCode { get; set; }
        public string Message { get; set; }
        public string ULR { get; set; }
        public string Services { get; set; }
        public string PreAuthToken { get; set; }
        #endregion Properties
    }
}
