/*
 * Wraps Unity's location service, except when EvritroConstants.DeviceTypeCode marks a browser
 * build, where the service is never started. On devices the constructor starts the service, and
 * IsAvaiable, CurrentStatus and Position read its live state on each access. In the browser
 * IsAvaiable is false, CurrentStatus is empty, and the position changes only through Geolocation,
 * which parses a text pair. All reads share the single GeolocationPosition instance created in the
 * constructor.
 */
using System;
using System.Globalization;
using Velvetra.Device;
using Velvetra.Device.Engine.Location;
using UnityEngine;

namespace Velvetra.Device.Engine.Unity.Location
{
    public class GeolocationManager : IGeolocationManager
    {
        #region Fields

        private bool _hasGpsStarted;

        private bool _isAvaiable;

        private string _status;

        private GeolocationPosition _position;
        private readonly bool UNITY_WEB;

        private StatusRetrieved _statusRetrieve;

        private PositionChanged _positionChanged;

        private GeolocationReady _geolocationReady;

        #endregion

        #region Constructors

		/// <summary>
		/// The unityWeb argument is not read; the device check uses EvritroConstants instead. On
		/// devices each new instance calls Start on the location service.
		/// </summary>
		public GeolocationManager(bool unityWeb = false)
        {
            if (EvritroConstants.DeviceTypeCode != (int)DeviceType.UnityWeb)
            {
                if (!_hasGpsStarted)
                {
                    UnityEngine.Input.location.Start();
                    _hasGpsStarted = true;
                }
            }

            _position = new GeolocationPosition();
        }

        #endregion

        #region Events

        public event StatusRetrieved OnStatusRetrieved
        {
            add { _statusRetrieve += value; }
            remove { _statusRetrieve -= value; }
        }

        public event PositionChanged OnPositionChanged
        {
            add { _positionChanged += value; }
            remove { _positionChanged -= value; }
        }

        public event GeolocationReady OnGeolocationReady
        {
            add { _geolocationReady += value; }
            remove { _geolocationReady -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// True only on a device build whose location service status is Running; Initializing,
        /// Stopped and Failed all give false.
        /// </summary>
        public bool IsAvaiable
        {
            get
            {
                bool retVal = false;
                if (EvritroConstants.DeviceTypeCode != (int)DeviceType.UnityWeb)
                {
                    var status = UnityEngine.Input.location.status;
                    if (status != LocationServiceStatus.Running) {
                        retVal = false;
                    } else {
                        retVal = true;
                    }
                }
                return retVal;
            }
        }

        public string CurrentStatus
        {
            get
            {
                // Stays empty in browser builds, where the switch is skipped.
                string status = string.Empty;
                if (EvritroConstants.DeviceTypeCode != (int)DeviceType.UnityWeb)
                {
                    switch (UnityEngine.Input.location.status)
                    {
                        case LocationServiceStatus.Failed:
                            status = "Failed";
                            break;
                        case LocationServiceStatus.Initializing:
                            status = "Initializing";
                            break;
                        case LocationServiceStatus.Running:
                            status = "Running";
                            break;
                        case LocationServiceStatus.Stopped:
                            status = "Stopped";
                            break;
                        // Any status outside the four named values is reported as "Failed".
                        default:
                            status = "Failed";
                            break;
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// Expects "latitude;longitude" with a dot as decimal separator in any culture, so
        /// "-23.5;-46.6" gives latitude -23.5 and longitude -46.6. A string without ';' throws
        /// IndexOutOfRangeException, and non-numeric parts throw FormatException. On device builds
        /// the next Position read overwrites these values.
        /// </summary>
        public void Geolocation(string position)
        {
            double latitude = Convert.ToDouble(position.Split(';')[0], CultureInfo.InvariantCulture);
            double longitude = Convert.ToDouble(position.Split(';')[1], CultureInfo.InvariantCulture);

            _position.Latitude = latitude;
            _position.Longitude = longitude;
        }

        /// <summary>
        /// On a device, each get refreshes the shared instance from the service's last reading, so
        /// a reference taken earlier changes too, and the coordinates of a value just set are
        /// replaced at the next get. In browser builds the setter is ignored, which leaves the
        /// parsed position in place.
        /// </summary>
        public GeolocationPosition Position
        {
            get
            {
                if (EvritroConstants.DeviceTypeCode != (int)DeviceType.UnityWeb)
                {
                    _position.Latitude = UnityEngine.Input.location.lastData.latitude;
                    _position.Longitude = UnityEngine.Input.location.lastData.longitude;
                }
                return _position;
            }
            set
            {
                if (EvritroConstants.DeviceTypeCode != (int)DeviceType.UnityWeb)
                {
                    _position = value;
                }
            }
        }

        #endregion

        public void SendPulse(string evritroIDKey, string authToken)
        {
            throw new NotSupportedException();
        }
    }
}
