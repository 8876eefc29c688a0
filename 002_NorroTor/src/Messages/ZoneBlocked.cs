/*
 * Decodes a zone-blocked notification into the device ID at body offsets 1 to 4 and the zone ID at
 * 6 to 9.
 */
namespace NorroTor.Messages
{
    using System.Collections.Generic;
    using NorroTor.Enums;

    public class ZoneBlocked : NotificationDataBase
    {
        protected override NotifiTypesMssg NotifiTypesMssg => NotifiTypesMssg.ZoneBlocked;

        public uint DeviceID { get; private set; }

        public uint ZoneID { get; private set; }

        /// <summary>
        /// Needs at least ten body bytes, enough for ZoneID ending at index 9. Otherwise, or for a
        /// missing body or another type, it returns false and leaves both IDs unchanged.
        /// </summary>
        public override bool DecodeResponseFrame(byte[] responseData)
        {
            List<byte> bufferNofifi = this.GetOnlyNotifi(responseData);

            if (bufferNofifi != null)
            {
                if (this.DecodeNotifiType == (uint)NotifiTypesMssg)
                {
                    if (bufferNofifi.Count >= 10)
                    {
                        // Reused for both fields; the second loop overwrites all four bytes.
                        byte[] buffer = new byte[4];

                        for (int i = 1; i < buffer.Length + 1; i++)
                        {
                            buffer[i - 1] = bufferNofifi[i];
                        }

                        this.DeviceID = this.Tools.ConverterBytesToUInt(buffer);

                        for (int i = 6; i < buffer.Length + 6; i++)
                        {
                            buffer[i - 6] = bufferNofifi[i];
                        }

                        this.ZoneID = this.Tools.ConverterBytesToUInt(buffer);
                    }
                    else
                    {
                        return false;
                    }

                    return true;
                }
            }

            return false;
        }
    }
}
