/*
 * Decodes a detectors-version reply by reading its first payload byte as the detector count.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class DetectorsVersionResponse : FrameResponseBase
    {
        public byte DetectorsCount { get; private set; }

        public DetectorsVersionResponse(byte[] full, List<byte> data) : base(full, data) { }

        public override COMMAND Cmd { get { return COMMAND.CMD_DETECTORS_VERSION_REQ; } }

        public override void DecodeData()
        {
            // Only 2, 4, 8, 16 or 99 are kept; any other value gives 0, so 8 yields 8 and 10
            // yields 0. An empty Data list throws here.
            switch (Data[0])
            {
                case 2: case 4: case 8: case 16: case 99:
                    DetectorsCount = Data[0];
                    break;
                default:
                    DetectorsCount = 0;
                    break;
            }
        }
    }
}
