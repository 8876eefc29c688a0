/*
 * Wraps a configuration reply frame and turns its payload into a CDGConfigCentralElement through
 * CDGConfigurationCreator. The caller sets DetecorsCountReturnedFromCentral and
 * AvaliableDetectorsToVerify before calling DecodeData, which stores the parsed result in
 * Configuration and any parse error text in ErrorMessage.
 */
using Calsavex.NIS.Common.CDG;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigurationResponse : FrameResponseBase
    {
        public CDGConfigurationResponse(bool iscdg, byte[] full, List<byte> data) : base(full, data) { this.IsCDG = iscdg; }

        public override COMMAND Cmd
        {
            get
            {
                // IsCDG chooses between the two configuration commands, and the parser receives
                // this same Cmd.
                if (this.IsCDG)
                    return COMMAND.CONF_CDG;
                else
                    return COMMAND.CONF_mCDG;
            }
        }
        public byte DetecorsCountReturnedFromCentral { get; set; }
        public byte AvaliableDetectorsToVerify { get; set; }
        public string ErrorMessage { get; set; }
        public CDGConfigCentralElement Configuration { get; set; }
        public override void DecodeData()
        {
            string _errMessage = "";
            // The count is inserted at the front of the shared Data list, so a second DecodeData
            // call would prepend it again.
            this.Data.Insert(0, this.DetecorsCountReturnedFromCentral);

            this.Configuration = CDGConfigurationCreator.GetConfiguration(this.Data, this.Cmd, this.AvaliableDetectorsToVerify, ref _errMessage);

            this.ErrorMessage = _errMessage;
        }
    }
}
