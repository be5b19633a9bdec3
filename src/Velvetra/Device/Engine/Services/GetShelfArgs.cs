/*
 * Event data for a shelf request's result: a numeric return code, a message, the services version
 * and the books, with Books set to an empty list on a new instance rather than null.
 */
namespace Velvetra.Device.Engine.Services
{
    using System;
    using System.Collections.Generic;

    public class GetShelfArgs : EventArgs
    {
        #region Properties
        public int BookReturnCode { get; set; }
        public string Message { get; set; }
        public string ServicesVersion { get; set; }
        public List<Book> Books { get; set; }
        #endregion Properties

        #region Constructor
        public GetShelfArgs()
        {
            Books = new List<Book>();
        }
        #endregion Constructor

    }
}
