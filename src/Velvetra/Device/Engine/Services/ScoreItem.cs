/*
 * One score entry with its position, account key, user name, score, device type and country.
 */
namespace Velvetra.Device.Engine.Services
{
    using System;

    public class ScoreItem : IComparable<ScoreItem>
    {
        #region Properties
        public int Position { get; set; }
        public string VelvetraIdKey { get; set; }
        public string Username { get; set; }
        public int Score { get; set; }
        public int DeviceTypeCode { get; set; }
        public string CountryCode { get; set; }
        #endregion Properties

        #region CompareTo

        /// <summary>
        /// Orders by Score alone, ascending, so sorting puts the lowest score first; other.Score is
        /// read without a null check, so comparing with null throws.
        /// </summary>
        public int CompareTo(ScoreItem other)
        {
            return Score.CompareTo(other.Score);
        }

        #endregion CompareTo
    }
}
