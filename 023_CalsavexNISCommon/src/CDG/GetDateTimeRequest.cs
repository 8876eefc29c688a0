/*
 * Builds the date-time read request, whose payload is the fixed two bytes 1 and 0.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class GetDateTimeRequest : FrameRequestBase
    {
        // 1,  0
        public override COMMAND Cmd { get { return COMMAND.REQ_DATETIME; } }

        protected override List<byte> EncodeData() { return new List<byte>() { 1, 0 }; }
    }
}
