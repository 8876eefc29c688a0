/*
 * Builds a SET_GROUP frame from GroupData: the password, the group index as two bytes (low byte
 * first), a reader mask in the high nibble, then eight 16-bit schedule slots.
 */
using ZENRIREN.Core.Entities;
using ZENRIREN.Core.Enums;
using System;
using System.Linq;

namespace ZENRIREN.Core.Commands.Group
{
    /// <summary>
    /// Sets the default parameters of a ValbeBex group
    /// </summary>
    internal sealed class SET_GROUP : VALBEBEX_COMMAND_FRAME_BASE
    {
        private byte readerMask;

        protected override VALBEBEX_COMMAND_BYTE Command { get { return VALBEBEX_COMMAND_BYTE.SET_GROUP; } }

        public int Index { get; set; }

        public GroupData ValbeBexGroupData { get; private set; }

        protected override byte[] Data
        {
            get
            {
                byte[] sData;
                // A reader with Nb n writes its week schedule index into slot n and its holiday
                // index into slot 4 + n, and adds bit n to readerMask. Nb must be 0 to 3, or the
                // holiday write runs past the eight slots and throws.
                foreach (var item in ValbeBexGroupData.ReadersData)
                {
                    bySchedule[item.Nb] = (short)item.WeekScheduleIndex;
                    bySchedule[4 + item.Nb] = (short)item.HolidayScheduleIndex;
                    readerMask += (byte)(1 << item.Nb);
                }

                // Slots that no reader fills keep -1 and are sent as FF FF. BitConverter uses the
                // host's byte order, giving 16 bytes in all.
                sData = bySchedule.SelectMany(BitConverter.GetBytes).ToArray();

                // For example, a single reader with Nb 1 gives readerMask 0x02, which is sent as
                // 0x20.
                return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)ValbeBexGroupData.Index, (byte)(ValbeBexGroupData.Index >> 8), (byte)(readerMask << 4) }
                .Concat(sData).ToArray();
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the slots already hold -1 when
        /// MakeFrame runs.
        /// </summary>
        private short[] bySchedule = new short[] { -1, -1, -1, -1, -1, -1, -1, -1 };

        public SET_GROUP(int addr, GroupData groupData, bool readByte, int pass = 0xffff)
            : base(addr, readByte, pass)
        {
            ValbeBexGroupData = groupData;
            MakeFrame();
        }
    }
}
