/*
 * Builds the state request, a fixed three-byte payload 1, 0, 0 sent with the REQ_STATE command.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class StateRequest : FrameRequestBase
    {
        public override COMMAND Cmd { get { return COMMAND.REQ_STATE; } }

        public StateRequest() { }

        protected override List<byte> EncodeData() { return new List<byte>() { 1, 0, 0 }; }
    }
}
