using Bellarel.Common;
using Bellarel.Utilities;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Interfaces;



namespace Bellarel.Comunication.TCPFrame.Locations
{
    /// <summary>
    /// A two-byte location value. The low 14 bits are the head position, bit 14 is alarm and bit 15
    /// is tamper.
    /// </summary>
    public class LM1000Location : LocationItem
    {
        #region Constructors

        /// <summary>
        /// Create instance of <see cref="LM1000Location"/>
        /// </summary>
        /// <param name="type">Location type.</param>
        /// <param name="arr">Raw location data.</param>
        public LM1000Location(int type, byte[] arr) : base(type, arr) { }

        #endregion Constructors

        #region Private Methods
        /// <summary>
        /// Decodes sensor value.
        /// </summary>
        internal override void DecodeLocation()
        {
            Value = ByteExtensions.GetFromLittleEndianToInt(this.Location);
            // The mask keeps bits 0 to 13, so the position ranges from 0 to 16383. For example,
            // 0x4005 gives 5.
            HeadPosition = 0x3FFF & Value;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Value of sensor. Was obtained as two bytes int.
        /// </summary>
        protected int Value { get; private set; }

        /// <summary>
        /// Location of object in meters.
        /// </summary>
        public int? HeadPosition { get; private set; }

        /// <summary>
        /// Checks if alarm raised on this sensor.
        /// </summary>
        public bool IsAlarm
        {
            get
            {
                return ByteExtensions.IsBitSetInt(Value, (14));
            }
        }

        /// <summary>
        /// Checks if tamper was triggered on this sensor.
        /// </summary>
        public bool IsTamper
        {
            get
            {
                return ByteExtensions.IsBitSetInt(Value, (15));
            }
        }

        #endregion Properties
    }
}
