using Bellarel.Comunication.TCPFrame;
using Bellarel.Enums;
using Bellarel.Common;
using System.Linq;

namespace Bellarel.Comunication.TCPFrame
{
    /// <summary>
    /// A fallback for frames whose type is not recognised. It carries no body, and
    /// IsUnexpectedMessage is always true.
    /// </summary>
    public class UnknownMessage : TCPFrameBase
    {
        public override bool IsUnexpectedMessage { get { return true; } }

        #region Constructors

        /// <summary>
        /// Creates an empty instance of <see cref="UnknownMessage"/>
        /// </summary>
        public UnknownMessage(IBellarelLogger l)
            : base(l, MessageType.NM_MT_NULL)
        {

        }

        /// <summary>
        /// Initialize new instance of <see cref="UnknownMessage"/> and parse raw data
        /// </summary>
        /// <param name="a">Raw frame</param>
        public UnknownMessage(byte[] a, IBellarelLogger l)
            : base(a, l, MessageType.NM_MT_NULL)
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
        /// Encodes UnknownMessage to bytes
        /// </summary>
        /// <returns></returns>
        protected override byte[] EncodeData()
        {
            // An empty body makes the header length 1.
            return new byte[0];
        }

        #endregion
    }
}
