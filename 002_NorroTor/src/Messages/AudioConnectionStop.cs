/*
 * Decodes an audio-connection-stop notification into device, input and zone numbers and an
 * optional delete-connection action value. These are 4-byte fields at body offsets 1, 6, 11 and
 * 16, read only after GetOnlyNotifi confirms the notification type.
 */
namespace NorroTor.Messages
{
    using System.Collections.Generic;
    using NorroTor.Enums;

    public class AudioConnectionStop : NotificationDataBase
    {
        protected override NotifiTypesMssg NotifiTypesMssg => NotifiTypesMssg.AudioConnectionStop;

        /// <summary>
        /// Stays zero until a successful decode sets it.
        /// </summary>
        public uint DeviceID { get; private set; } = 0;

        public uint AudioInputID { get; private set; }

        public uint ZoneID { get; private set; }

        public uint DeleteConnectionAction { get; private set; }

        /// <summary>
        /// Returns false when the body is missing, of another type, or 14 bytes or shorter.
        /// DeleteConnectionAction is read only if index 19 exists; otherwise it keeps its prior
        /// value.
        /// </summary>
        public override bool DecodeResponseFrame(byte[] responseData)
        {
            List<byte> bufferNofifi = this.GetOnlyNotifi(responseData);

            if (bufferNofifi != null)
            {
                if (this.DecodeNotifiType == (uint)NotifiTypesMssg)
                {
                    byte[] buffer = new byte[4];

                    // ZoneID ends at index 14, so more than 14 bytes are required.
                    if (bufferNofifi.Count > 14)
                    {
                        for (int i = 1; i < buffer.Length + 1; i++)
                        {
                                buffer[i - 1] = bufferNofifi[i];
                        }

                        this.DeviceID = this.Tools.ConverterBytesToUInt(buffer);

                        for (int i = 6; i < buffer.Length + 6; i++)
                        {
                            buffer[i - 6] = bufferNofifi[i];
                        }

                        this.AudioInputID = this.Tools.ConverterBytesToUInt(buffer);

                        for (int i = 11; i < buffer.Length + 11; i++)
                        {
                            buffer[i - 11] = bufferNofifi[i];
                        }

                        this.ZoneID = this.Tools.ConverterBytesToUInt(buffer);
                    }
                    else
                    {
                        return false;
                    }

                    // More than 19 bytes means indices 16 to 19 are present.
                    if (bufferNofifi.Count > 19)
                    {
                        for (int i = 16; i < buffer.Length + 16; i++)
                        {
                            buffer[i - 16] = bufferNofifi[i];
                        }

                        this.DeleteConnectionAction = this.Tools.ConverterBytesToUInt(buffer);
                    }

                    return true;
                }
            }

            return false;
        }
    }
}
