/*
 * Event data for one ad request: AdIndex ties it to its request and JsonString keeps the raw
 * reply, while the remaining fields come from the parsed reply.
 */
namespace Velvetra.Device.Engine.Services
{
    using System;

    public class RetrieveAdArgs: EventArgs
    {
        #region Properties
        public int AdIndex { get; set; }
        public int AdReturnCode { get; set; }
        public string Message { get; set; }
        public int AdSource { get; set; }
        public string PubId { get; set; }
        public string ImageUrl { get; set; }
        public int AdTargetType { get; set; }
        public string TargetKey { get; set; }
        public string JsonString { get; set; }
        #endregion Properties
    }
}
