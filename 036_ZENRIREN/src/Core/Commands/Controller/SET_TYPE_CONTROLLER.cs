/*
 * Builds the controller-type payload: two password bytes and one type byte derived from the
 * controller's door counts.
 */
using System;
using ZENRIREN.Core.Enums;
using ZENRIREN.Entities;

namespace ZENRIREN.Core.Commands.Controller
{
	internal sealed class SET_TYPE_CONTROLLER : VALBEBEX_COMMAND_FRAME_BASE
	{
		private IValbeBexSettableController _cont;
		protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.SET_CONTROLLER_TYPE;
		public bool BiDirection { get; private set; }
		protected override Byte[] Data
		{
			get
			{
				int doorCount = _cont.DoorCount;
				// The door count fills the high nibble, and the low nibble is 0x0A at the maximum
				// and 0x0B otherwise: 4 of 4 doors gives 0x4A, and 2 of 4 gives 0x2B.
				byte type = (byte)(doorCount << 4);
				if (doorCount == _cont.MaxDoorCount)
				{
					type += 0x0A;
				}
				else
				{
					type += 0x0B;
				}
				return new byte[] { (Byte)Password, (Byte)(Password >> 8), type };
			}
		}

		public SET_TYPE_CONTROLLER(int addr, IValbeBexSettableController cont, bool readByte, int pass=65535) : base(addr, readByte, pass)
		{
			_cont = cont;

			MakeFrame();
		}
	}
}
