namespace Velvetra.Device.Engine.Services
{
    /// <summary>
    /// Return code of the account services; replies carry it as a name or a number.
    /// </summary>
    public enum IdReturnCode
    {
        RC_SUCCESS = 0
    }
}
