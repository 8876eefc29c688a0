/*
 * Recognises heartbeat notifications by the text they carry; no values are stored.
 */
namespace NorroTor.Messages
{
    using System.Collections.Generic;
    using NorroTor.Enums;

    public class Heartbeat : NotificationDataBase
    {
        protected override NotifiTypesMssg NotifiTypesMssg => NotifiTypesMssg.Heartbeat;

        public override bool DecodeResponseFrame(byte[] responseData)
        {
            List<byte> bufferNofifi = this.GetOnlyNotifi(responseData);

            if (bufferNofifi != null)
            {
                if (this.DecodeNotifiType == (uint)NotifiTypesMssg)
                {
                    // At least 21 body bytes are required. Indices 11 to 19 are copied and
                    // compared with "HEARTBEAT", and any mismatch falls through to false.
                    if (bufferNofifi.Count >= 21)
                    {
                        byte[] buffer = new byte[9];

                        for (int i = 11; i < buffer.Length + 11; i++)
                        {
                            buffer[i - 11] = bufferNofifi[i];
                        }

                        if (this.Tools.ConverterBytesToASCII(buffer) == "HEARTBEAT")
                        {
                            return true;
                        }

                    }
                }
            }

            return false;
        }
    }
}
