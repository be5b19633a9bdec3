/*
 * Holds one sign-in provider entry built from the usage-report reply in VelvetraIDManager, where
 * the reply's IsNative value fills AllowsNative.
 */
namespace Velvetra.Device.Engine.Services
{
    public class VelvetraIDProvider
    {
        public int AuthProviderTypeCode { get; set; }
        public string ClientKey { get; set; }
        public string SecretKey { get; set; }
        public string ProviderURL { get; set; }
        public string ReturnURL { get; set; }
        public string ButtonImageURL { get; set; }
        public string Scope { get; set; }
        public bool AllowsNative { get; set; }
    }
}
