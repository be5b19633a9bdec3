using System;

namespace Velvetra.Device.Engine.Location
{
	/// <summary>
	/// Delegate that defines a method for reaching the position of the user.
	/// </summary>
	public delegate void StatusRetrieved (object sender, EventArgs e);

	/// <summary>
	/// Delegate who notify when the location of the user has changed.
	/// </summary>
	public delegate void PositionChanged (object sender, EventArgs e);

	/// <summary>
	/// Delegate that notify when geolocation manager is ready.
	/// </summary>
	public delegate void GeolocationReady (object sender, EventArgs e);

	/// <summary>
	/// Provides Geolocation service, that is a functionality for getting the geographical location of a device, this interface defines the relevant operations.
	/// </summary>
	public interface IGeolocationManager
	{
		/// <summary>
		/// Raised when geolocation status.
		/// </summary>
		event StatusRetrieved OnStatusRetrieved;
		/// <summary>
		/// Raised when geolocation position is changed.
		/// </summary>
		event PositionChanged OnPositionChanged;
		/// <summary>
		/// Raised when geolocation manager is ready.
		/// </summary>
		event GeolocationReady OnGeolocationReady;

		/// <summary>
		/// Gets the Current Status property of the geolocation.
		/// </summary>
		string CurrentStatus { get;}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Velvetra.Device.Engine.Location.IGeolocationManager"/> location is avaiable.
		/// </summary>
		bool IsAvaiable { get; }

		/// <summary>
		/// Gets the current location position.
		/// </summary>
		GeolocationPosition Position { get; }
	}
}
