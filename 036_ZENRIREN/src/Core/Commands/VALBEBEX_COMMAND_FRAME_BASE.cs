using Calsavex.NIS.Common.Essential.Integrations.AccessControl.Devices.ValbeBex;
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands
{
    /// <summary>
    /// Base of every command: the controller address, the read flag and the password, and the
    /// frame built from the command byte and the data. Each command calls MakeFrame once at the
    /// end of its constructor, after its own fields are set, so Data is read exactly once.
    /// </summary>
    internal abstract class VALBEBEX_COMMAND_FRAME_BASE
    {
        protected VALBEBEX_COMMAND_FRAME_BASE(int addr, bool readByte, int pass)
        {
            Address = addr;
            ReadByte = readByte;
            Password = pass;
        }

        protected abstract VALBEBEX_COMMAND_BYTE Command { get; }

        protected abstract byte[] Data { get; }

        public int Address { get; private set; }

        public bool ReadByte { get; private set; }

        protected int Password { get; private set; }

        /// <summary>
        /// The whole frame: 53 0D, address, size, command, data, checksum, 45 0D.
        /// </summary>
        public byte[] Frame { get; private set; }

        protected void MakeFrame()
        {
            Frame = ValbeBexStaticProtocol.MakePacket(Address, (byte)Command, Data, ReadByte);
        }
    }
}
