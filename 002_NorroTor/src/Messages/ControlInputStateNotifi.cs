/*
 * Decodes a control-input state notification into device ID, input ID and input state. Each is a
 * 4-byte value at body offsets 1, 6 and 11, read after the type check.
 */
namespace NorroTor.Messages
{
    using System.Collections.Generic;
    using NorroTor.Enums;

    public class ControlInputStateNotifi : NotificationDataBase
    {
        protected override NotifiTypesMssg NotifiTypesMssg => NotifiTypesMssg.ControlInputState;

        public uint DeviceID { get; private set; }

        public uint InputID { get; private set; }

        public uint InputState { get; private set; }

        /// <summary>
        /// Requires at least 15 body bytes because InputState ends at index 14. Shorter bodies, a
        /// missing body or a different notification type return false without changing the
        /// properties.
        /// </summary>
        public override bool DecodeResponseFrame(byte[] responseData)
        {
            List<byte> bufferNofifi = this.GetOnlyNotifi(responseData);

            if (bufferNofifi != null)
            {
                if (this.DecodeNotifiType == (uint)NotifiTypesMssg)
                {
                    if (bufferNofifi.Count >= 15)
                    {
                        // The same four-byte buffer is refilled for each field, so each conversion
                        // sees only the bytes just copied.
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

                        this.InputID = this.Tools.ConverterBytesToUInt(buffer);

                        for (int i = 11; i < buffer.Length + 11; i++)
                        {
                            buffer[i - 11] = bufferNofifi[i];
                        }

                        this.InputState = this.Tools.ConverterBytesToUInt(buffer);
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
