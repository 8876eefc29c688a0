/*
 * Describes a controller model, either read from a reply packet or chosen from a numeric type
 * code, giving its software version, door layout and input and output counts. The byte constructor
 * fills ContTypePacket, the version and the door fields from fixed byte offsets, then sets counts
 * by packet type. The long constructor fills ContType and sets counts by that type. ContTypeIP,
 * ContTypeRS and Capacity are not assigned by either constructor, and any count that a case does
 * not set stays 0.
 */
using Calsavex.NIS.Common.QUASARENControls;


namespace Calsavex.NIS.Common.Essential.Integrations.KaDe
{
    public class KaDeVersion
    {
        public StaticToolsProtocol.KaDeContTypePacket ContTypePacket { get; set; }
        public StaticToolsProtocol.KaDeContTypeIP ContTypeIP { get; set; }
        public StaticToolsProtocol.KaDeContTypeRS ContTypeRS { get; set; }
        public StaticToolsProtocol.KaDeContType ContType { get; set; }
        public string SoftwareVersion { get; set; }
        public int Capacity { get; set; }
        public int DoorNb { get; set; }
        public bool DoorOneWay { get; set; }
        public int InputNb { get; set; }
        public int OutputNb { get; set; }
        public int OutputExNb { get; set; }
        public int InputExNb { get; set; }

        // определили конфигурацию по IP
        public KaDeVersion(byte[] packet)
        {
            // The packet needs at least 10 bytes. A null or shorter packet leaves every property
            // at its default, with a null version and zero counts, although only bytes 3, 4 and 7
            // are read.
            if (packet != null && packet.Length > 9)
            {
                ContTypePacket = (StaticToolsProtocol.KaDeContTypePacket)packet[3];
                // High and low nibble of byte 4, joined by a dot: 0x23 gives "2.3".
                SoftwareVersion = (packet[4] >> 4).ToString() + "." + (packet[4] & 0x0f).ToString();
                // DoorOneWay is false only when all of bits 0x0b are set in byte 7, and DoorNb is
                // its high nibble. Example: 0x2b gives two-way and 2 doors; 0x29 (0x29 & 0x0b =
                // 0x09) gives one-way and 2 doors.
                DoorOneWay = !((packet[7] & 0x0b) == 0x0b);
                DoorNb = packet[7] >> 4;
                // Four inputs is the default for every packet type; cases below override it, and a
                // type with no case keeps 4 inputs and zero outputs.
                InputNb = 4;

                switch(ContTypePacket)
                {
                    case StaticToolsProtocol.KaDeContTypePacket.KS2012IP:
                        InputNb = 2;
                        OutputNb = 3;
                        OutputExNb = 4;
                        InputExNb = 4;
                        break;

                    case StaticToolsProtocol.KaDeContTypePacket.KS2024IP:
                        OutputNb = 5;
                        OutputExNb = 4;
                        InputExNb = 4;
                        break;

                    case StaticToolsProtocol.KaDeContTypePacket.KZ2000UIP:
                        OutputNb = 2;
                        InputNb = 1;
                        OutputExNb = 00;
                        InputExNb = 00;
                        break;

                    case StaticToolsProtocol.KaDeContTypePacket.KZ2000MIP:
                        OutputNb = 2;
                        InputNb = 1;
                        OutputExNb = 00;
                        InputExNb = 00;
                        break;
                }
            }
        }

        // задали конфигурацию
        public KaDeVersion(long contType)
        {
            // Any long is cast without checking; a value matching no case leaves every count at 0.
            ContType = (StaticToolsProtocol.KaDeContType) contType;

            switch (ContType)
            {
                // The 1012 and 1024 variants set only four inputs; their output counts stay 0.
                case StaticToolsProtocol.KaDeContType.KS1012RS:
                    InputNb = 4;
                    break;
                case StaticToolsProtocol.KaDeContType.KS1012IP:
                    InputNb = 4;
                    break;
                case StaticToolsProtocol.KaDeContType.KS1024IP:
                    InputNb = 4;
                    break;
                case StaticToolsProtocol.KaDeContType.KS1024RS:
                    InputNb = 4;
                    break;
                case StaticToolsProtocol.KaDeContType.KS2012IP:
                    InputNb = 2;
                    OutputNb = 3;
                    OutputExNb = 4;
                    InputExNb = 4;
                    break;
                case StaticToolsProtocol.KaDeContType.KS2024IP:
                    InputNb = 4;
                    OutputNb = 5;
                    OutputExNb = 4;
                    InputExNb = 4;
                    break;
                // No expansion inputs or outputs are set here, so both stay 0.
                case StaticToolsProtocol.KaDeContType.KZ1018UIP:
                    InputNb = 1;
                    OutputNb = 2;
                    break;
                case StaticToolsProtocol.KaDeContType.KZ2000UIP:
                    OutputNb = 2;
                    InputNb = 1;
                    OutputExNb = 00;
                    InputExNb = 00;
                    break;
            }
        }
    }
}
