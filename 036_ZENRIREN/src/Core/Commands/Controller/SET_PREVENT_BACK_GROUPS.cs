/*
 * Builds the anti-passback payload from the readers: two password bytes, an active flag that is 1
 * when any reader is in either group, then one bitmask per group.
 */
using System;
using System.Collections.Generic;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class SET_PREVENT_BACK_GROUPS : VALBEBEX_COMMAND_FRAME_BASE
    {
        private IEnumerable<IValbeBexSettableReader> _readers;
        protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.SET_PREVENT_BACK_GROUPS;
        protected override Byte[] Data
        {
            get
            {
                byte antiPasback1 = 0;
                byte antiPasback2 = 0;
                foreach (var r in _readers)
                {
                    if (r.AntiPassbackGroup1)
                    {
                        // Reader Nb n sets bit n-1, so readers 1 and 4 in group 1 give 0x09.
                        // Values are added, so a repeated Nb carries into the next bit, and any Nb
                        // above 8 is lost in the byte cast.
                        antiPasback1 += (byte)(1 << (r.Nb - 1));
                    }

                    if (r.AntiPassbackGroup2)
                    {
                        antiPasback2 += (byte)(1 << (r.Nb - 1));
                    }
                }
                int interlockActive = (antiPasback1 == 0 && antiPasback2 == 0) ? 0 : 1;
                return new byte[] { (Byte)Password, (Byte)(Password >> 8), (Byte)interlockActive, antiPasback1, antiPasback2 };
            }
        }

        public SET_PREVENT_BACK_GROUPS(int addr, IEnumerable<IValbeBexSettableReader> readers, bool readByte, int pass = 65535) : base(addr, readByte, pass)
        {
            _readers = readers;

            MakeFrame();
        }
    }
}
