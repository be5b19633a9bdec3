using System;

namespace Velvetra.Device.Engine.IO
{
    /// <summary>
    /// FileStream holds the file's bytes, or null when the file is missing.
    /// </summary>
    public class LoadFileArgs : EventArgs
    {
        public string FileName { get; set; }
        public byte[] FileStream { get; set; }
    }

    public class SaveFileArgs : EventArgs
    {
        public string FileName { get; set; }
    }

    public class FileExistsArgs : EventArgs
    {
        public bool Exists { get; set; }
    }

    public class DecompressFileArgs : EventArgs
    {
        public bool DecompressionOK { get; set; }
    }
}
