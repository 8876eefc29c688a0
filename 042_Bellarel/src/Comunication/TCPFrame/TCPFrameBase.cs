using Bellarel.Comunication.TCPFrame;
using Bellarel.Enums;
using Bellarel.Common;
using Bellarel.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// Every TCP frame has a five-byte header followed by the body. The header holds the two start
    /// bytes E0 31, a two-byte length and a one-byte message type.
    /// </summary>
    public abstract class TCPFrameBase : FrameBase
    {
        #region Constructors

        /// <summary>
        /// Initialize new instance of TCPFrameBase
        /// </summary>
        /// <param name="l">Logger reference</param>
        /// <param name="msg">Type of message</param>
        public TCPFrameBase(IBellarelLogger l, MessageType msg = MessageType.NM_MT_NULL) : base(l, msg) {
            MessageLength = 0;
        }

        /// <summary>
        /// Initialize new instance of TCPFrameBase
        /// </summary>
        /// <param name="frame">Data frame</param>
        /// <param name="l">Logger reference</param>
        /// <param name="msg">Type of message</param>
        public TCPFrameBase(byte[] frame, IBellarelLogger l, MessageType msg = MessageType.NM_MT_NULL) : base(l, msg)
        {
            // This only splits the raw frame. Nothing is parsed until Decode is called.
            Frame = frame;
            Header = Frame.GetPart(0, 5);
            // The body is every byte after the five-byte header.
            Data = Frame.GetPart(5, Frame.Length - Header.Length);
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Frame containing header and data.
        /// </summary>
        internal byte[] Frame { get; set; }

        /// <summary>
        /// Header data.
        /// </summary>
        internal byte[] Header { get; set; }

        /// <summary>
        /// Data decoded from frame.
        /// </summary>
        internal byte[] Data { get; set; }

        internal int MessageLength { get; set; }

        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Encodes body to bytes
        /// </summary>
        /// <returns>Encoded byte array.</returns>
        protected abstract byte[] EncodeData();

        /// <summary>
        /// Encode message data to byte to services.
        /// </summary>
        internal override bool Encode()
        {
            List<byte> l = new List<byte>();
            bool res = false;
            try
            {
                // The body must be encoded before the header, because the header's length field is
                // computed from Data.
                Data = EncodeData();
                Header = EncodeHeader();
                l.AddRange(Header);
                l.AddRange(Data);
                res = true;
            }
            catch (Exception ex)
            {
                res = false;
                throw ex;
            }
            // When encoding throws, the exception is rethrown before this point, so Frame is not
            // updated.
            Frame = l.ToArray();
            return res;
        }

        
        /// <summary>
        /// Encodes header to bytes. Header must be encoded after body is already encoded.
        /// </summary>
        /// <returns></returns>
        private byte[] EncodeHeader()
        {
            List<byte> l = new List<byte>();
            l.Add(BellarelHelper.MessageByteFirst);
            l.Add(BellarelHelper.MessageByteSecond);
            // An empty or missing body still gives length 1, written explicitly as 01 00.
            if (Data == null || (Data != null && Data.Length == 0))
            {
                l.Add(0x01);
                l.Add(0x00);
            }
            else
            {
                // The length counts the body plus the type byte. For example, a 3-byte body gives
                // the value 4.
                l.AddRange((Data.Length + 1).getLittleEndian());
            }
            // The type is written as a single byte, so only its low 8 bits are kept.
            l.Add((byte)MessageType);
            return l.ToArray();
        }

        

        /// <summary>
        /// Takes message header from byte stream and parse it to structure variables.
        /// </summary>
        private void DecodeHeader()
        {
            if (Header != null)
            {
                // A short or missing header yields length 0 and an Unknown type rather than an
                // exception.
                if (Header.Length < 5)
                {
                    MessageLength = 0;
                    MessageType = MessageType.Unknown;
                }
                else
                {
                    //Byte 0 and 1 are start of message bytes(0xe031) 
                    byte m1 = Header[2];
                    byte m2 = Header[3];
                    List<byte> arr = new List<byte>();
                    arr.Add(m1);
                    arr.Add(m2);

                    //Byte 2 and 3 are length.
                    MessageLength = BitConverter.ToInt16(arr.ToArray(), 0);

                    //Byte 4 is message type
                    MessageType = (MessageType)Header[4];
                }
            }
            else
            {
                MessageLength = 0;
                MessageType = MessageType.Unknown;
            }
        }

        /// <summary>
        /// Parse raw data.
        /// </summary>
        /// <returns></returns>
        internal override bool Decode()
        {
            bool res = false;

            try
            {
                //Parse data from header
                DecodeHeader();

                //Parse other data send from device
                if (Data != null) {
                    // Subclasses index Data directly. Frames built without raw bytes have a null
                    // Data and skip body decoding.
                    DecodeData();
                }
             
                res = true;

            }
            catch(Exception ex) {
                throw ex;
            }
 
            return res;
        }

        /// <summary>
        /// Decodes body of messages.
        /// </summary>
        protected abstract void DecodeData();

        #endregion Private Methods

        #region Public Methods

        public override string ToString()
        {
            if (Data != null){
                return String.Format("Message: {0} ",MessageType.ToString()) + string.Join(" ", Data);
            }else{
                return String.Format("Message: {0} ", MessageType.ToString());
            }

        }   

        #endregion
    }
}
