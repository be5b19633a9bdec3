/*
 * Event data for a score lookup: a numeric return code, a message and the score entries.
 */
namespace Velvetra.Device.Engine.Services
{
    using System;
    using System.Collections.Generic;

    public class RetrieveScoreArgs: EventArgs
    {
        #region Constructors
        public RetrieveScoreArgs()
        {
            // Items starts as an empty list rather than null on a new instance.
            Items = new List<ScoreItem>();
        }
        #endregion Constructors

        #region Properties
        public int ScoreReturnCode { get; set; }
        public string Message { get; set; }
        public List<ScoreItem> Items { get; set; }
        #endregion Properties
    }
}
