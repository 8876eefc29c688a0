/*
 * Decodes a status-report notification into one 4-byte StateCode from body offsets 1 to 4.
 */
namespace NorroTor.Messages
{
    using System.Collections.Generic;
    using NorroTor.Enums;

    public class StatusReport : NotificationDataBase
    {
        protected override NotifiTypesMssg NotifiTypesMssg => NotifiTypesMssg.StatusReport;

        public uint StateCode { get; private set; }

        /// <summary>
        /// Returns false unless GetOnlyNotifi yields a body of the StatusReport type with at least
        /// five bytes. StateCode is assigned only on the true path.
        /// </summary>
        public override bool DecodeResponseFrame(byte[] responseData)
        {
            List<byte> bufferNofifi = this.GetOnlyNotifi(responseData);

            if (bufferNofifi != null)
            {
                if (this.DecodeNotifiType == (uint)NotifiTypesMssg)
                {
                    if (bufferNofifi.Count >= 5)
                    {
                        byte[] buffer = new byte[4];

                        if (bufferNofifi.Count >= buffer.Length)
                        {
                            // Bytes 1 to 4 are copied; body index 0 is not read.
                            for (int i = 1; i < buffer.Length + 1; i++)
                            {
                                buffer[i - 1] = bufferNofifi[i];
                            }

                            this.StateCode = this.Tools.ConverterBytesToUInt(buffer);
                        }
                        else
                        {
                            return false;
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
