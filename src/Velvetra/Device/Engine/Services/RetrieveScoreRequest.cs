/*
 * Holds only the account key for a score lookup request.
 */
namespace Velvetra.Device.Engine.Services
{
    public class RetrieveScoreRequest
    {
        #region Properties
        public string VelvetraIDKey { get; set; }
        #endregion Properties
    }
}
