/*
 * Builds the interlock payload from a set of doors: two password bytes, an active flag, and one
 * bitmask per interlock group with a bit for each member door's Nb.
 */
using System;
using System.Collections.Generic;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class SET_INTERLOCK_GROUPS : VALBEBEX_COMMAND_FRAME_BASE
    {
        private IEnumerable<IValbeBexSettableDoor> _doors;
        protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.SET_INTERLOCK_GROUPS;
        protected override Byte[] Data
        {
            get
            {
                byte interlockGroup1 = 0;
                byte interlockGroup2 = 0;
                foreach (var pd in _doors)
                {
                    if (pd.InterlockGroup1)
                    {
                        // Nb 1 sets bit 0 and Nb 8 sets bit 7, while any Nb from 9 to 32 adds 0
                        // after the byte cast. Because bits are added, not or-ed, two doors with
                        // Nb 2 give 4 instead of 2.
                        interlockGroup1 += (byte)(1 << (pd.Nb - 1));
                    }

                    if (pd.InterlockGroup2)
                    {
                        interlockGroup2 += (byte)(1 << (pd.Nb - 1));
                    }
                }
                // The flag is 1 whenever either mask is non-zero.
                int interlockActive = (interlockGroup1 == 0 && interlockGroup2 == 0) ? 0 : 1;
                return new byte[] { (Byte)Password, (Byte)(Password >> 8), (Byte)interlockActive, interlockGroup1, interlockGroup2 };
            }
        }

        public SET_INTERLOCK_GROUPS(int addr, IEnumerable<IValbeBexSettableDoor> doors, bool readByte, int pass=65535) : base(addr, readByte, pass)
        {
            _doors = doors;

            MakeFrame();
        }
    }
}
