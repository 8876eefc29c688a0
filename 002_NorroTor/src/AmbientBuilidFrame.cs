/*
 * Base for every message frame. Subclasses supply a message type and an optional payload.
 * BuilidFrame lays out a 16-byte header: four fixed bytes, the type byte at offset 4, and zeros at
 * 5 to 15. The session ID and payload follow, and the decode helpers read the same layout back.
 * Each instance owns its own Tools and SessionLayer.
 */
namespace NorroTor
{
    using NorroTor.Enums;
    using System.Collections.Generic;

    public abstract class AmbientBuilidFrame
    {
        protected AmbientTools Tools { get; }

        public SessionLayer SessionLayer{ get; set; }

        public AmbientBuilidFrame()
        {
            Tools = new AmbientTools();
            this.SessionLayer = new SessionLayer();
        }

        public abstract MessageFlag MessageType { get; }

        protected abstract byte[] MessageData { get; }

        public virtual byte[] BuilidFrame()
        {
            List<byte> Frame = new List<byte>();
            byte[] Feature = new byte[] { 0x34, 0xFA, 0xB8, 0x71 };
            Frame.AddRange(Feature);

            Frame.Add((byte)this.MessageType);

            byte[] zeroBytes = new byte[11];
            Frame.AddRange(zeroBytes);

            Frame.AddRange(this.SessionLayer.SessionID);

            if (this.MessageData != null)
            {
                Frame.AddRange(MessageData);
            }

            // The length is taken over the finished frame and written into offsets 6 and 7 inside
            // the zero block, so this must come after the payload is added.
            byte[] tmp = Tools.GetLengthOfPacket(Frame.ToArray());
            Frame[6] = tmp[0];
            Frame[7] = tmp[1];

            return Frame.ToArray();
        }

        public virtual bool DecodeResponseFrame(byte[] responseData)
        {
            return false;
        }

        public List<byte> DecodeResponseFrameBase(byte[] responseData)
        {
            // A frame whose type byte at offset 4 differs yields null. Otherwise everything from
            // offset 32 on is returned, which is the part after the header and a 16-byte session
            // ID.
            if ((MessageFlag)responseData[4] == this.MessageType)
            {
                List<byte> responseBuffer = new List<byte>();

                for (int i = 32; i < responseData.Length; i++)
                {
                    responseBuffer.Add(responseData[i]);
                }

                return responseBuffer;
            }

            return null;
        }

        protected byte[] GetSessionID(byte[] responseData)
        {
            // Copies response bytes 16 to 31, the slot where BuilidFrame places the session ID.
            byte sessionIDLenght = 16;
            byte[] sessionID = new byte[sessionIDLenght];

            byte idSessionParam = 0;
            for (int i = sessionIDLenght; i < sessionIDLenght * 2; i++)
            {
                sessionID[idSessionParam] = responseData[i];
                idSessionParam++;
            }

            return sessionID;
        }
    }
}
