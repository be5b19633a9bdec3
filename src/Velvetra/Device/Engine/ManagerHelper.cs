/*
 * Static slots for the managers the library and game share; seven are typed by interface, and the
 * account and score managers by their concrete classes.
 */
using Velvetra.Device.Engine.Configuration;
using Velvetra.Device.Engine.Criptography;
using Velvetra.Device.Engine.Hardware;
using Velvetra.Device.Engine.IO;
using Velvetra.Device.Engine.Location;
using Velvetra.Device.Engine.Network;
using Velvetra.Device.Engine.Serialization;

namespace Velvetra.Device.Engine
{
    /// <summary>
    /// The managers shared by the whole library and the game; Unity.VelvetraStart fills them at
    /// start.
    /// </summary>
    public static class ManagerHelper
    {
        /// <summary>
        /// Each property is null until assigned, and its public setter lets any code replace it
        /// later.
        /// </summary>
        public static INetworkManager Network { get; set; }
        public static IFileManager File { get; set; }
        public static ISerializationManager Serialization { get; set; }
        public static ICryptographyManager Cryptography { get; set; }
        public static IHardwareManager Hardware { get; set; }
        public static IGeolocationManager Geolocation { get; set; }
        public static IConfigurationManager Configuration { get; set; }
        public static Services.VelvetraIDManager VelvetraID { get; set; }
        public static Services.VelvetraScoreManager VelvetraScore { get; set; }
    }
}
