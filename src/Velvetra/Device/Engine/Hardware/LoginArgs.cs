/*
 * Event arguments for sign-in results: a native login's success flag and token, or a Facebook
 * token.
 */
using System;

namespace Velvetra.Device.Engine.Hardware
{
    public class NativeLoginCompletedArgs : EventArgs
    {
        public bool LoginOK { get; set; }
        public string AccessToken { get; set; }
    }

    public class FacebookLoginArgs : EventArgs
    {
        public string AccessToken { get; set; }
    }
}
