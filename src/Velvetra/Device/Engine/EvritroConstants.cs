namespace Velvetra.Device.Engine {
    /// <summary>
    /// These are process-wide static settings that stay 0, null or false until assigned, and they
    /// must be set before the first service call.
    /// </summary>
    public class EvritroConstants {

        public static int BundleVersion { get; set; }

        /// <summary>
        /// Gets or sets the velvetra services version.
        /// </summary>
        /// <value>The velvetra services version.</value>
        public static int VelvetraServicesVersion { get; set; }
        /// <summary>
        /// Gets or sets the days to expire cache.
        /// </summary>
        /// <value>The days to expire cache.</value>
        public static int DaysToExpireCache { get; set; }
        /// <summary>
        /// Gets or sets the product key.
        /// </summary>
        /// <value>The product key.</value>
        public static string ProductKey { get; set; }
        /// <summary>
        /// Gets or sets the company key.
        /// </summary>
        /// <value>The company key.</value>
        public static string CompanyKey { get; set; }
        /// <summary>
        /// Gets or sets the client version.
        /// </summary>
        /// <value>The client version.</value>
        public static string ClientVersion { get; set; }
        /// <summary>
        /// Gets or sets the type of the device.
        /// </summary>
        /// <value>The type of the device.</value>
        public static int DeviceTypeCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the package family.
        /// </summary>
        /// <value>The name of the package family.</value>
        public static string PackageFamilyName { get; set; }

        public static string TileServiceUri { get; set; }

        public static bool UsesPushNotification { get; set; }
        public static bool ProductHasInfo { get; set; }

        /// <summary>
        /// The network manager uses this value.
        /// </summary>
        public static double DefaultNetworkTimeout { get; set; }
        public static int BadQualityResponseThreshold { get; set; }

    }
}
