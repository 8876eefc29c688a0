/*
 * Holds a description, data type and value as strings, and compares two instances for equality by
 * all three.
 */
using System;

namespace Obvaria.Events
{
    [Serializable]
    public class ObvariaOID : IComparable
    {
        public string Description { get; set; }
        public string DataType { get; set; }
        public string Value { get; set; }

        /// <summary>
        /// Gives 0 only when all three strings match, else 1, even for null. It never returns a
        /// negative, so it gives no ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ObvariaOID oid)
            {
                if (oid.DataType == DataType && oid.Description == Description && oid.Value == Value)
                    return 0;
                else
                    return 1;
            }
            return 1;
        }
    }
}
