/*
 * Packs several outgoing PC frames into one: each frame's encapsulated form is appended in array
 * order, and the bytes become the data of a single new frame.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common.Essential.Integrations.DSCNEO.Protocol
{
    public class EncapsulatedFramePc
    {
        public EncapsulatedFramePc(FrameDSCPc[] list)
        {
            List = list;
        }

        public FrameDSCPc[] List { get; private set; }

        public FrameDSCPc getFrame()
        {
            List<byte> frames = new List<byte>();
            foreach (var item in List)
            {
                var frame = item.getFrameToEncapsulatedFrame();
                frames.AddRange(frame);
            }


            // The wrapper is a 6/35 frame with no app sequence; its sequence numbers keep their
            // default of zero.
            FrameDSCPc newFrame = new FrameDSCPc(6, 35, null, frames.ToArray());

            return newFrame;
        }
    }
}
