/*
 * Builds the controller-initialization command (0xB0), whose payload is only the password's low
 * byte followed by its next byte. The frame is made in the constructor.
 */
using System;
using ZENRIREN.Core.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
	internal sealed class SET_INIT_CONTROLLER : VALBEBEX_COMMAND_FRAME_BASE
	{
		protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.INIT_CONTROLLER;
		protected override Byte[] Data => new byte[] { (Byte)Password, (Byte)(Password >> 8) };

		public SET_INIT_CONTROLLER(int addr, bool readByte, int pass=65535) : base(addr, readByte, pass)
		{
			MakeFrame();
		}
	}
}
