/*
 * Device orientations with explicit integer values, from None as 0 to Auto as 5.
 */
namespace Velvetra.Device.Engine.Hardware
{
	public enum DeviceOrientation
	{
		None		     = 0,
		LandScape		 = 1,
		Portrait		 = 2,
		LandScape_Left   = 3,
		LandScape_Right  = 4,
		Auto	         = 5,
	}
}
