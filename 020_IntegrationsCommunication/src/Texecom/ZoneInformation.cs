/*
 * Decodes one zone's information record: the first byte is the zone type and every following byte
 * holds partition bits. GetPartitionsFromBytes reads those bytes from the last one backward and
 * passes Areas.GetAreasFromByte an offset of 0 for the final byte, 1 for the one before, and so
 * on. With bytes [type, a, b], byte b is read at offset 0 and a at offset 1.
 */
using System.Collections.Generic;
using System.Text;

namespace IntegrationsCommunication.Texecom
{
    public class ZoneInformation
    {
        public int ZoneNumber { get; private set; }
        public TexecomZoneType ZoneType { get; private set; }
        public List<int> Partitions { get; private set; }

        internal ZoneInformation(int zoneNumber, byte[] bytesData)
        {
            ZoneNumber = zoneNumber;
            ZoneType = (TexecomZoneType)bytesData[0];
            Partitions = GetPartitionsFromBytes(bytesData, bytesData.Length - 1);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Zone {0} [{1}]: {2}", ZoneNumber, ZoneType, string.Join(" ", Partitions));

            return sb.ToString();
        }

        private List<int> GetPartitionsFromBytes(byte[] bytesData, int bytesCount)
        {
            List<int> data = new List<int>();

            int index = bytesData.Length - 1;

            for (int i = 0; i < bytesCount; i++)
            {
                data.AddRange(Areas.GetAreasFromByte(bytesData[index - i], i));
            }

            return data;
        }
    }
}
