using Bellarel.Comunication.TCPFrame;
using Bellarel.Enums;
using Bellarel.Common;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// A standby message with no body. On the wire it is just the header, whose length field is 1
    /// because only the type byte is counted.
    /// </summary>
    public class StandByFrame : TCPFrameBase
    {
        #region Constructors

        /// <summary>
        /// Creates an empty instance of <see cref="StandByFrame"/>
        /// </summary>
        public StandByFrame(IBellarelLogger l)
            : base(l, MessageType.NM_MT_STANDBY)
        {

        }

        /// <summary>
        /// Initialize new instance of <see cref="StandByFrame"/> and parse raw data
        /// </summary>
        /// <param name="arr">Raw frame</param>
        public StandByFrame(byte[] arr, IBellarelLogger l)
            : base(arr, l, MessageType.NM_MT_STANDBY)
        {
        }

        #endregion Constructors
        #region Private Methods


        /// <summary>
        /// Decodes data from byte stream 
        /// </summary>
        protected override void DecodeData()
        {
        }

        /// <summary>
        /// Encodes StandByFrame to bytes
        /// </summary>
        /// <returns></returns>
        protected override byte[] EncodeData()
        {
            // An empty body makes EncodeHeader write the length bytes 01 00.
            return new byte[0];
        }

        #endregion
    }
}
