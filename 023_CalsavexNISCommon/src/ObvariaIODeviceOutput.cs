/*
 * Holds one output device definition read from JSON. The object id becomes OID, missing event and
 * area numbers become 0, and the negation value is copied.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ObvariaIODeviceOutput : IComparable
    {
        public string OID { get; set; }
        public int EventNumber { get; set; }
        public int AreaNumber { get; set; }
        public int Negation { get; set; }

        public ObvariaIODeviceOutput()
        {

        }

        /// <summary>
        /// jsonIODevice must not be null, since the first member access would throw.
        /// </summary>
        public ObvariaIODeviceOutput(ObvariaJSONOutputIODevice jsonIODevice)
        {
            OID = jsonIODevice.ObjectId;
            EventNumber = jsonIODevice.EventNumber.HasValue ? jsonIODevice.EventNumber.Value : 0;
            AreaNumber = jsonIODevice.AreaNumber.HasValue ? jsonIODevice.AreaNumber.Value : 0;
            Negation = jsonIODevice.Negation;
        }

        public int CompareTo(object obj)
        {
            return 1;
        }
    }
}
