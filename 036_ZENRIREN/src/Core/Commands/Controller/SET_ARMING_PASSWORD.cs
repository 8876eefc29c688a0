/*
 * Builds the arm-password payload: two password bytes followed by three bytes for the arming
 * password, which StringToBCD encodes when the password is long enough.
 */
using System;
using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Static;

namespace ZENRIREN.Core.Commands.Controller
{
    internal sealed class SET_ARMING_PASSWORD : VALBEBEX_COMMAND_FRAME_BASE
    {
        protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.SET_ARM_PASSWORD;
        public string ArmPassword { get; private set; }
        protected override Byte[] Data
        {
            get
            {
                var cardNbArr = new byte[3];
                // A password of five characters or fewer, including an empty one, is not encoded;
                // MemSet sets all three bytes with 255 instead. A null ArmPassword throws here.
                if (ArmPassword.Length <= 5)
                {
                    ValbeBexStaticTools.MemSet(cardNbArr, 255);
                }
                else
                {
                    cardNbArr = ValbeBexStaticTools.StringToBCD(3, ArmPassword);
                }

                return new byte[] { (Byte)Password, (Byte)(Password >> 8), cardNbArr[0], cardNbArr[1], cardNbArr[2] };
            }
        }

        public SET_ARMING_PASSWORD(int addr, string armPassword, bool readByte, int pass = 65535) : base(addr, readByte, pass)
        {
            ArmPassword = armPassword;

            MakeFrame();
        }
    }
}
