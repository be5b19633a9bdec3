namespace Velvetra.Device.Engine.Location
{
    /// <summary>
    /// A position in degrees.
    /// </summary>
    public class GeolocationPosition
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
