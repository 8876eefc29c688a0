/*
 * Request frame that asks a central for its configuration. The flag selects the full or mini
 * command, and the payload is two zero bytes.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigurationRequest : FrameRequestBase
    {
        public CDGConfigurationRequest(bool iscdg) : base()
        {
            IsCDG = iscdg;
        }

        public override COMMAND Cmd => IsCDG ? COMMAND.REQ_CONF_CDG : COMMAND.REQ_CONF_mCDG;

        protected override List<byte> EncodeData()
        {
            return new List<byte>() { 0, 0 };
        }
    }
}
