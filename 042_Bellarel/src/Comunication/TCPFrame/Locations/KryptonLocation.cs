using Bellarel.Comunication.TCPFrame;
using Bellarel.Utilities;
using Bellarel.Comunication.TCPFrame.Locations;
using System;
using System.Linq;


namespace Bellarel.Comunication.TCPFrame.Locations
{
    /// <summary>
    /// Krypton location record. DecodeLocation sets none of the properties, so they all stay null
    /// after decoding.
    /// </summary>
    public class KryptonLocation : LocationItem
    {
        #region Properties

        /// <summary>
        /// Raw time in seconds.
        /// </summary>
        public Int64? Time { get; private set; }

        /// <summary>
        /// Actual time stamp
        /// </summary>
        public DateTime? DateTime { get; private set; }

        /// <summary>
        /// Number Of measuring detector.
        /// </summary>
        public Int32? PPDId { get; private set; }

        /// <summary>
        /// What kind of event. -1 = Event, 0 = Tamper, 1 = Alarm
        /// </summary>
        public int? EventType { get; private set; }

        /// <summary>
        /// Distance from dish center in cm.
        /// </summary>
        public int? Altitude { get; private set; }

        /// <summary>
        /// Temperature in celsium
        /// </summary>
        public int? Temperature { get; private set; }

         /// <summary>
        /// RSSI in dBm.
        /// </summary>
        public byte[] RSSI { get; private set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Create instance.
        /// </summary>
        /// <param name="type">Location type.</param>
        /// <param name="arr">Raw location data.</param>
        public KryptonLocation(int type, byte[] arr) : base(type, arr) { }
       

        #endregion Public Methds

        #region Private Methods

        /// <summary>
        /// Decodes sensor value.
        /// </summary>
        internal override void DecodeLocation()
        {
           
        }


        #endregion Private Methds
    }
}
