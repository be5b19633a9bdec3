/*
 * Input for VelvetraADManager.GetAdAsync, which copies each property into a POST form field.
 */
namespace Velvetra.Device.Engine.Services
{
    using Velvetra.Device.Engine.Location;

    public class RetrieveAdRequest
    {
        #region Constructors
        public RetrieveAdRequest()
        {
            // A new request starts with a default GeolocationPosition, so GetAdAsync can read its
            // coordinates without a null check; a caller that sets no position sends that
            // default's values.
            GeolocationPosition = new GeolocationPosition();
        }
        #endregion Constructors

        #region Properties
        public string ClientVersion { get; set;}
        public string ProductKey { get; set; }
        public string VelvetraIDKey { get; set; }
        public int AdIndex { get; set; }
        public int DeviceTypeCode { get; set; }
        public string DeviceString { get; set; }
        public double DeviceWidth { get; set; }
        public double DeviceHeight { get; set; }
        public GeolocationPosition GeolocationPosition { get; set; }
        #endregion Properties
    }
}
