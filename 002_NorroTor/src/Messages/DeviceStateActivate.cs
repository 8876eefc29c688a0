/*
 * Decodes a device-state activation notification. Its body starts with a length-prefixed text
 * state, followed by device ID, state code and an optional parameters value. The text length L is
 * read from body index 1, so every later offset shifts by L instead of being fixed.
 */
namespace NorroTor.Messages
{
    using System.Collections.Generic;
    using NorroTor.Enums;

    public class DeviceStateActivate : NotificationDataBase
    {
        protected override NotifiTypesMssg NotifiTypesMssg => NotifiTypesMssg.DeviceStateActivate;

        public string State { get; private set; }

        public uint DeviceID { get; private set; }

        public uint StateCode { get; private set; }

        public uint Parameters { get; private set; }

        public override bool DecodeResponseFrame(byte[] responseData)
        {
            List<byte> bufferNofifi = this.GetOnlyNotifi(responseData);

            if (bufferNofifi != null)
            {
                if (this.DecodeNotifiType == (uint)NotifiTypesMssg)
                {
                    // L must be nonzero and the body at least 12 + L bytes, which covers StateCode
                    // ending at 11 + L. For L = 5 the body needs 17 bytes.
                    if (bufferNofifi.Count >= 2 && bufferNofifi[1] > 0 && bufferNofifi.Count >= 12 + bufferNofifi[1])
                    {
                        // The text takes L - 1 bytes from index 2, so L counts one byte beyond the
                        // characters, as BuilidRequest's length byte counts its trailing zero.
                        byte[] buffer = new byte[bufferNofifi[1] - 1];
                        for (int i = 2; i < buffer.Length + 2; i++)
                        {
                            buffer[i - 2] = bufferNofifi[i];
                        }

                        this.State = this.Tools.ConverterBytesToASCII(buffer);

                        int count = 0;
                        buffer = new byte[4];

                        for (int i = 3 + bufferNofifi[1]; i < buffer.Length + 3 + bufferNofifi[1]; i++)
                        {
                            buffer[count++] = bufferNofifi[i];
                        }

                        this.DeviceID = this.Tools.ConverterBytesToUInt(buffer);

                        count = 0;
                        buffer = new byte[4];

                        for (int i = 8 + bufferNofifi[1]; i < buffer.Length + 8 + bufferNofifi[1]; i++)
                        {
                            buffer[count++] = bufferNofifi[i];
                        }

                        this.StateCode = this.Tools.ConverterBytesToUInt(buffer);

                        // Parameters is read only when the body holds 17 + L bytes and the byte at
                        // 12 + L equals 6. With L = 5 that byte is index 17 and Parameters spans
                        // 18 to 21.
                        if (bufferNofifi.Count >= buffer.Length + 13 + bufferNofifi[1])
                        {
                            if (bufferNofifi[buffer.Length + 8 + bufferNofifi[1]] == 6)
                            {
                                count = 0;
                                buffer = new byte[4];

                                for (int i = 13 + bufferNofifi[1]; i < buffer.Length + 13 + bufferNofifi[1]; i++)
                                {
                                    buffer[count++] = bufferNofifi[i];
                                }

                                this.Parameters = this.Tools.ConverterBytesToUInt(buffer);
                            }
                        }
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
