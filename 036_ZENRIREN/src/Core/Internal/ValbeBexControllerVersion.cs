/*
 * Describes a controller's model, firmware version, door count and input/output counts. It is
 * built either from a raw version packet or from a 64-bit model code. The packet constructor sets
 * ContTypePacket (cast unchecked from byte 3), SoftwareVersion, DoorNb and DoorOneWay, while the
 * code constructor sets only ContType. Each constructor then fills the input and output counts
 * through its own per-model switch.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Internal
{
    internal sealed class ValbeBexControllerVersion
    {
        public CONT_TYPE_PACKET ContTypePacket { get; set; }
        public CONT_TYPE_IP ContTypeIP { get; set; }
        public CONT_TYPE_RS ContTypeRS { get; set; }
        public CONT_TYPE ContType { get; set; }
        public string SoftwareVersion { get; set; }
        public int Capacity { get; set; }

        public int DoorNb { get; set; }
        public bool DoorOneWay { get; set; }

        public int InputNb { get; set; }
        public int OutputNb { get; set; }
        public int OutputExNb { get; set; }
        public int InputExNb { get; set; }

        public ValbeBexControllerVersion(byte[] packet)
        {
            // A null packet or one under ten bytes returns at once, leaving SoftwareVersion null,
            // every count 0, and ContTypePacket 0, which names no model.
            if (packet == null || packet.Length <= 9)
            {
                return;
            }

            ContTypePacket = (CONT_TYPE_PACKET)packet[3];
            // The high nibble is the major part and the low nibble the minor: 0x23 gives "2.3" and
            // 0x1A gives "1.10".
            SoftwareVersion = (packet[4] >> 4) + "." + (packet[4] & 0xF);

            // 11 is binary 1011, so DoorOneWay is false only when bits 0, 1 and 3 are all set:
            // 0x2B gives false and 0x2A gives true. DoorNb is the high nibble, which is 2 for
            // both.
            DoorOneWay = ((packet[7] & 11) != 11);
            DoorNb = packet[7] >> 4;
            // Four inputs is the default, and the switch lowers it only for KS2012IP and the two
            // KZ2000 models. Codes with no case, such as the RS models, keep zero outputs and zero
            // extension inputs and outputs.
            InputNb = 4;

            switch (ContTypePacket)
            {
                case CONT_TYPE_PACKET.KS2012IP:
                    InputNb = 2;
                    OutputNb = 3;
                    OutputExNb = 4;
                    InputExNb = 4;
                    break;
                case CONT_TYPE_PACKET.KS2024IP:
                    OutputNb = 5;
                    OutputExNb = 4;
                    InputExNb = 4;
                    break;
                case CONT_TYPE_PACKET.KZ2000MIP:
                    OutputNb = 2;
                    InputNb = 1;
                    OutputExNb = 0;
                    InputExNb = 0;
                    break;
                case CONT_TYPE_PACKET.KZ2000UIP:
                    OutputNb = 2;
                    InputNb = 1;
                    OutputExNb = 0;
                    InputExNb = 0;
                    break;
            }
        }

        /// <summary>
        /// Fills only ContType and the counts. The code is cast without checks, so an unknown code
        /// matches no case and leaves InputNb at 0, unlike the packet path, which defaults to 4.
        /// The four KS10xx codes get four inputs and no outputs.
        /// </summary>
        public ValbeBexControllerVersion(long contType)
        {
            ContType = (CONT_TYPE)contType;

            switch(ContType)
            {
                case CONT_TYPE.KS1012IP:
                case CONT_TYPE.KS1012RS:
                case CONT_TYPE.KS1024IP:
                case CONT_TYPE.KS1024RS:
                    InputNb = 4;
                    break;
                case CONT_TYPE.KS2012IP:
                    InputNb = 2;
                    OutputNb = 3;
                    OutputExNb = 4;
                    InputExNb = 4;
                    break;
                case CONT_TYPE.KS2024IP:
                    InputNb = 4;
                    OutputNb = 5;
                    OutputExNb = 4;
                    InputExNb = 4;
                    break;
                case CONT_TYPE.KZ2000MIP:
                    InputNb = 1;
                    OutputNb = 2;
                    OutputExNb = 0;
                    InputExNb = 0;
                    break;
                case CONT_TYPE.KZ2000UIP:
                    OutputNb = 2;
                    InputNb = 1;
                    OutputExNb = 0;
                    InputExNb = 0;
                    break;
            }
        }
    }
}
