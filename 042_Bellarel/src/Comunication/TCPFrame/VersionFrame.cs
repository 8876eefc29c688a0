using Bellarel.Comunication.TCPFrame;
using Bellarel.Enums;
using Bellarel.Common;
using System;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// Version message: the body is four bytes in the order X, Y, Z, build.
    /// </summary>
    public class VersionFrame : TCPFrameBase
    {
        public byte? Xnum { get; private set; }
        public byte? Ynum { get; private set; }
        public byte? Znum { get; private set; }
        public byte? Buildnum { get; private set; }

        #region Constructors

        /// <summary>
        /// Creates an empty instance of <see cref="VersionFrame"/>
        /// </summary>
        public VersionFrame(IBellarelLogger l)
            : base(l, MessageType.NM_MT_VERSION)
        {
            Xnum = 0x00;
            Ynum = 0x00;
            Znum = 0x00;
            Buildnum = 0x00;
            // This repeats what the base constructor already received. MessageLength 4 is the body
            // size this type expects.
            MessageType = MessageType.NM_MT_VERSION;
            MessageLength = 0x04;
        }

        /// <summary>
        /// Initialize new instance of <see cref="VersionFrame"/> and parse raw data
        /// </summary>
        /// <param name="arr">Raw frame</param>
        public VersionFrame(byte[] arr, IBellarelLogger l)
            : base(arr, l, MessageType.NM_MT_VERSION)
        {
        }

        #endregion Constructors

        #region Private Methods

        public override string ToString()
        {
            return base.ToString() + ((this.Data != null) ? string.Join(".", this.Data) : "");
        }

        /// <summary>
        /// Decodes version numbers from data
        /// </summary>
        protected override void DecodeData()
        {
            // On a body shorter than four bytes, the index exception is swallowed. Fields read
            // before the failure keep their values and the rest stay null.
            try
            {
                Xnum = Data[0];
                Ynum = Data[1];
                Znum = Data[2];
                Buildnum = Data[3];
            }
            catch (Exception) { 
            
            }
        }


        /// <summary>
        /// Encodes VersionFrame to bytes
        /// </summary>
        /// <returns></returns>
        protected override byte[] EncodeData()
        {
            // The outgoing body is empty, so the header length is 1 whatever the version fields
            // hold.
            return new byte[0];
        }

        #endregion
    }

}
