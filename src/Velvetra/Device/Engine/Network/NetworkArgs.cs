using System;

namespace Velvetra.Device.Engine.Network
{
    /// <summary>
    /// A reply body (or the error text) and the address it came from.
    /// </summary>
    public class GetStringArgs : EventArgs
    {
        public string Value { get; set; }
        public string Url { get; set; }
    }

    public class DownloadCompletedArgs : EventArgs
    {
        public byte[] File { get; set; }
    }

    /// <summary>
    /// Percentage runs from 0 to 100.
    /// </summary>
    public class DownloadProgressArgs : EventArgs
    {
        public double Percentage { get; set; }
    }

    public class NavigationArgs : EventArgs
    {
        public Uri Uri { get; set; }
    }
}
