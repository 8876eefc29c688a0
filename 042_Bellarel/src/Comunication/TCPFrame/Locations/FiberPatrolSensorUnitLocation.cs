/*
 * Decodes a fiber sensor location record into flags, four float readings and, when the record is
 * long enough, an alarm classification block. DecodeLocation reads the Location bytes inherited
 * from LocationItem and fills the nullable properties, which stay null until it runs.
 * AlarmClassificationDetails only holds the values taken from the tail of the record.
 */
using Bellarel.Common;
using Bellarel.Utilities;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Interfaces;
using System;



namespace Bellarel.Comunication.TCPFrame.Locations
{
    public class FiberPatrolSensorUnitLocation : LocationItem
    {
        #region Constructors

        /// <summary>
        /// Create instance of <see cref="FiberPatrolSensorUnitLocation"/>
        /// </summary>
        /// <param name="type">Location type.</param>
        /// <param name="arr">Raw location data.</param>
        public FiberPatrolSensorUnitLocation(int type, byte[] arr) : base(type, arr) { }

        #endregion Constructors

        #region Private Methods
        /// <summary>
        /// Decodes sensor value.
        /// </summary>
        internal override void DecodeLocation()
        {
            // Byte 0 is a bit field: bit 0 gives IsActive and bit 1 chooses between alarm and
            // tamper.
            var config = ByteExtensions.GetFromLittleEndianToInt(Location.GetPart(0, 1));
            this.IsActive = ByteExtensions.IsBitSetInt(config, (0));

            // Exactly one of IsAlarm and IsTamper ends up true: a clear bit 1 means alarm and a
            // set bit 1 means tamper, so a config byte of 0x01 decodes as active and alarm.
            if (!ByteExtensions.IsBitSetInt(config, (1)))
            {
                this.IsAlarm = true;
                this.IsTamper = false;
            }
            else
            {

                this.IsAlarm = false;
                this.IsTamper = true;
            }
            // Four 4-byte floats follow at offsets 1, 5, 9 and 13, read by BitConverter in the
            // machine's byte order, so the fixed part spans bytes 0 to 16.
            this.Position = BitConverter.ToSingle(Location.GetPart(1, 4), 0);
            this.Latitude = BitConverter.ToSingle(Location.GetPart(5, 4), 0);
            this.Longitude = BitConverter.ToSingle(Location.GetPart(9, 4), 0);
            this.Altitude = BitConverter.ToSingle(Location.GetPart(13, 4), 0);
            // Only records longer than 17 bytes carry the classification block: one byte each for
            // class, magnitude, velocity and unit at offsets 17 to 20, then three reserved bytes.
            if (Location.Length > 17)
            {
                var alarmClasification = Location.GetPart(17, 1);
                var magnitude = Location.GetPart(18, 1);
                var velocity = Location.GetPart(19, 1);
                var unit = Location.GetPart(20, 1);
                var reserved = Location.GetPart(21, 3);
                // AlarmClassification is set only when every part came back non-null; otherwise it
                // stays null and HasAlarmClassification reports false.
                if (alarmClasification != null && magnitude != null && velocity != null && unit != null && reserved != null)
                {
                    this.AlarmClassification = new AlarmClassificationDetails(alarmClasification[0], magnitude[0], velocity[0], unit[0], reserved);
                }
            }

        }

        #endregion

        #region Properties
        public Boolean? IsActive { get; private set; }
        public Boolean? IsAlarm { get; private set; }
        public Boolean? IsTamper { get; private set; }
        public float? Position { get; private set; }
        public float? Latitude { get; private set; }
        public float? Longitude { get; private set; }
        public float? Altitude { get; private set; }
        public AlarmClassificationDetails AlarmClassification { get; private set; }
        public Boolean HasAlarmClassification { get { return AlarmClassification != null; } }
        #endregion Properties
    }
    /// <summary>
    /// The constructor stores the values as given and keeps the reserved array reference itself.
    /// </summary>
    public class AlarmClassificationDetails
    {
        public byte? AlarmClassification { get; private set; }
        public byte? Magnitude { get; private set; }
        public byte? Velocity { get; private set; }
        public byte? Unit { get; private set; }
        public byte[] Reserved { get; private set; }
        public AlarmClassificationDetails(byte? classification, byte? magnitude, byte? velocity, byte? unit, byte[] reserved)
        {
            AlarmClassification = classification;
            Magnitude = magnitude;
            Velocity = velocity;
            Unit = unit;
            Reserved = reserved;
        }
    }
}
