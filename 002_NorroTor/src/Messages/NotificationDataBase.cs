/*
 * Shared decoder for asynchronous notifications. GetOnlyNotifi strips the frame header, checks a
 * marker byte, and stores the notification type and timestamp. Subclass DecodeResponseFrame
 * methods then compare and use these properties, so they must call GetOnlyNotifi before testing
 * DecodeNotifiType.
 */
namespace NorroTor.Messages
{
    using NorroTor.Enums;
    using System;
    using System.Collections.Generic;

    public class NotificationDataBase : BuilidRequest
    {
        public NotificationDataBase()
        {
            this.FuctionCode = FuctionCode.AsynchronousDataFromServer;
        }

        protected virtual NotifiTypesMssg NotifiTypesMssg { get; }

        public ulong TimestampUnix { get; private set; }

        public DateTime dateTimeNotifi { get; private set; }

        /// <summary>
        /// Holds the type from the last payload GetOnlyNotifi accepted; a call that returns null
        /// does not reset it.
        /// </summary>
        protected uint DecodeNotifiType { get; set; } = 0;

        public virtual List<byte> GetOnlyNotifi(byte[] notifiData)
        {
            List<byte> bufferFrame = base.DecodeResponseFrameBase(notifiData);

            if (bufferFrame != null)
            {
                // Payload byte 1 must equal 0x1E; any other payload gives null.
                if (bufferFrame[1] == 0x1E)
                {

                    List<byte> MessageData = new List<byte>();

                    byte[] TypeBuffer = new byte[4];
                    byte[] TimestampBuffer = new byte[8];

                    int cTimestampBuffer = 0;

                    // Type is at indices 5 to 8, index 9 is skipped, an 8-byte millisecond Unix
                    // timestamp sits at 10 to 17, and the body starts at 18. A shorter payload
                    // leaves missing buffer bytes zero and returns an empty body.
                    for (int i = 5; i < bufferFrame.Count; i++)
                    {
                        if (i < 9)
                        {
                            TypeBuffer[i - 5] = bufferFrame[i];
                        }
                        else if (i >= 10 && i < 18)
                        {
                            TimestampBuffer[cTimestampBuffer++] = bufferFrame[i];
                        }
                        else
                        {
                            if (i >= 18)
                            {
                                MessageData.Add(bufferFrame[i]);
                            }
                        }
                    }

                    this.DecodeNotifiType = this.Tools.ConverterBytesToUInt(TypeBuffer);
                    this.TimestampUnix = this.Tools.ConverterBytesToULong(TimestampBuffer);
                    this.dateTimeNotifi = new TimeUnixConverter().Convert(this.TimestampUnix);

                    return MessageData;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads only the type at indices 5 to 8 and stores nothing. A mismatched frame or marker
        /// gives 0 cast to NotifiTypesMssg.
        /// </summary>
        public virtual NotifiTypesMssg GetDecodeNotificationType(byte[] notifiData)
        {
            List<byte> bufferFrame = base.DecodeResponseFrameBase(notifiData);

            if (bufferFrame != null)
            {
                if (bufferFrame[1] == 0x1E)
                {

                    byte[] TypeBuffer = new byte[4];

                    for (int i = 5; i < 9; i++)
                    {
                        TypeBuffer[i - 5] = bufferFrame[i];
                    }

                    return (NotifiTypesMssg)this.Tools.ConverterBytesToUInt(TypeBuffer);
                }
            }

            return (NotifiTypesMssg)0;
        }
    }
}
