/*
 * Request frame for the detectors' version query; its payload is two zero bytes.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class DetectorsVersionRequest : FrameRequestBase
    {
        public DetectorsVersionRequest() : base() { }

        public override COMMAND Cmd => COMMAND.CMD_DETECTORS_VERSION_REQ;

        protected override List<byte> EncodeData()
        {
            return new List<byte>() { 0, 0 };
        }
    }
}
