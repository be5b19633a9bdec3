/*
 * Account details for a user, all strings; GetPreAuthStatus fills every property and turns missing
 * or null reply values into empty strings.
 */
namespace Velvetra.Device.Engine.Services
{
    public class VelvetraIDInfo
    {
        public string VelvetraIDKey { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
        public string FacebookId { get; set; }
        public string Gender { get; set; }
        public string Phone { get; set; }
        public string ZipCode { get; set; }
        public string Address { get; set; }
        public string AddressNumber { get; set; }
        public string Neighborhood { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string AuthToken { get; set; }
        public string Picture { get; set; }

        /// <summary>
        /// This constructor does nothing, so a new instance has every property null until it is
        /// set.
        /// </summary>
        public VelvetraIDInfo()
        { }
    }
}
