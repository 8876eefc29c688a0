/*
 * Builds a FORMAT_MEMORY frame with three data bytes: the Password, low byte first, then the
 * chosen MEMORY_FORMAT value cast to one byte.
 */
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
    /// <summary>
    /// Formats the controller memory with the given block parameter
    /// </summary>
    internal sealed class SET_FORMAT_MEMORY : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.FORMAT_MEMORY; } }

        public ZENRIREN.Entities.Enums.MEMORY_FORMAT MemoryBlock { get; private set; }

        protected override byte[] Data { get { return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)MemoryBlock }; } }

        public SET_FORMAT_MEMORY(int addr, ZENRIREN.Entities.Enums.MEMORY_FORMAT memBlock, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            // MemoryBlock is stored before MakeFrame because Data reads it.
            MemoryBlock = memBlock;
            MakeFrame();
        }
    }
}
