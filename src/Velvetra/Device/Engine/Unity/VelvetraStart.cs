using System;
using UnityEngine;
using Velvetra.Device.Engine.Configuration;
using Velvetra.Device.Engine.Services;
using Velvetra.Device.Engine.Unity.Criptography;
using Velvetra.Device.Engine.Unity.Hardware;
using Velvetra.Device.Engine.Unity.IO;
using Velvetra.Device.Engine.Unity.Location;
using Velvetra.Device.Engine.Unity.Network;
using Velvetra.Device.Engine.Unity.Serialization;

namespace Velvetra.Device.Engine.Unity
{
    /// <summary>
    /// The library's start, on the persistent object of the first scene: sets the product settings
    /// and the service state, fills ManagerHelper, counts this use, restores the stored sign-in
    /// and reports the use (which brings the sign-in providers). When VELVETRA_LOCAL_SERVICES is
    /// set, the Local state is used and its address is that value (see Constants).
    /// </summary>
    public class VelvetraStart : MonoBehaviour
    {
        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            Constants.Service_State = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("VELVETRA_LOCAL_SERVICES")) ? ServicesState.Default : ServicesState.Local;
            EvritroConstants.ProductKey = "CAVECOASTER";
            EvritroConstants.ClientVersion = "1.0";
            // Any code but 4 (the web build, which stores files in PlayerPrefs and has no GPS).
            EvritroConstants.DeviceTypeCode = 2;
            EvritroConstants.VelvetraServicesVersion = 1;
            EvritroConstants.DaysToExpireCache = 7;
            EvritroConstants.BundleVersion = 1;
            EvritroConstants.ProductHasInfo = true;

            ManagerHelper.File = new FileManager(string.Empty, this, EvritroConstants.DeviceTypeCode);
            ManagerHelper.Serialization = new SerializationManager();
            ManagerHelper.Hardware = new HardwareManager(new LoginBroker());
            ManagerHelper.Cryptography = new CryptographyManager(EvritroConstants.ProductKey + ManagerHelper.Hardware.ID);
            ManagerHelper.Geolocation = new GeolocationManager();
            ManagerHelper.Network = new NetworkManager(this);
            ManagerHelper.Configuration = new ConfigurationManager(ManagerHelper.File, ManagerHelper.Cryptography, ManagerHelper.Serialization);
            ManagerHelper.VelvetraID = new VelvetraIDManager();
            // Its own network manager, so score replies never reach the sign-in handlers.
            ManagerHelper.VelvetraScore = new VelvetraScoreManager { NetworkManager = ManagerHelper.Network.Clone() };

            // The file manager loads at once, so the stored count is there on the next line.
            ManagerHelper.Configuration.LoadFromFile();
            ConfigurationModel uses = ManagerHelper.Configuration.GetValue("TOTALUSES");
            ManagerHelper.Configuration.AddValue("TOTALUSES", (uses == null ? 1 : int.Parse(uses.Value) + 1).ToString());
            ManagerHelper.Configuration.SaveToFile();

            ManagerHelper.VelvetraID.LoadAuthFile();
            ManagerHelper.VelvetraID.ReportProductUsage(ManagerHelper.Network.Clone());
        }
    }
}
