namespace Velvetra.Device.Engine
{
    /// <summary>
    /// Device type codes as sent in deviceTypeCode (EvritroConstants.DeviceTypeCode).
    /// </summary>
    public enum DeviceType
    {
        UnityWeb = 4
    }
}
