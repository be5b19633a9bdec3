/*
 * Declares an empty class whose only member is a constructor that does nothing.
 */
using Velvetra.Device.Engine.IO;

namespace Velvetra.Device.IO.WebController
{
    public class FileWeb 
    {
   
        public FileWeb()
        {
            
        }
    }
}
