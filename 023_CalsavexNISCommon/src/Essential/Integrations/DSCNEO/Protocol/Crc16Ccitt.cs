using System;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    /// <summary>
    /// CRC-16 CCITT (polynomial 0x1021, most significant bit first) over the panel frames, from
    /// the given initial value.
    /// </summary>
    public class Crc16Ccitt
    {
        private const ushort Polynomial = 0x1021;
        private readonly ushort initialValue;

        public Crc16Ccitt(InitialCrcValue initialValue)
        {
            this.initialValue = (ushort)initialValue;
        }

        private ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = initialValue;
            foreach (byte b in bytes)
            {
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ Polynomial) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// The checksum, low byte first; the callers append it high byte first.
        /// </summary>
        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            ushort crc = ComputeChecksum(bytes);
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }
    }
}
