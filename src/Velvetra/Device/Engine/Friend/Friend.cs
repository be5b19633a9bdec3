/*
 * A plain data record for one friend: an id key, user name, picture and Facebook id, all strings.
 */
namespace Velvetra.Device.Engine.Friend
{
    public class Friend
    {
        public Friend()
        {
            
        }

        public string VelvetraIdKey { get; set; }
        public string Username { get; set; }
        public string Picture { get; set; }
        public string FacebookId { get; set; }
    }
}
