/*
 * Plain holder for a key and an auth token, with no logic of its own.
 */
namespace Velvetra.Device.Engine.Services
{
    public class GetShelfRequest
    {
        #region Properties
        public string VelvetraIDKey { get; set; }
        public string AuthToken { get; set; }
        #endregion Properties
    }
}
