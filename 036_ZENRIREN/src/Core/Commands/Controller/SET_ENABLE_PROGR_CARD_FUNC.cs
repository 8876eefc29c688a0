using System;
using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Static;
using ZENRIREN.Entities.Enums;

namespace ZENRIREN.Core.Commands.Controller
{
	internal sealed class SET_ENABLE_PROGR_CARD_FUNC : VALBEBEX_COMMAND_FRAME_BASE
	{
		/// <summary>
		/// Uses the SET_ENABLE_PROGRAM_CARD_FUNCTION command byte and a fixed leading 2, the same
		/// data layout as SET_PROGRAM_CARD.
		/// </summary>
		protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.SET_ENABLE_PROGRAM_CARD_FUNCTION;
		internal YES_NO YES_NO { get; private set; }

		/// <summary>
		/// Ten bytes: 2, eight zeros, then 1 for YES or 0 otherwise.
		/// </summary>
		protected override Byte[] Data =>
		new byte[] { 2, 0, 0, 0, 0, 0, 0, 0, 0, (byte)(YES_NO == YES_NO.YES ? 1 : 0)};
		internal DateTime Time { get; private set; }

		internal SET_ENABLE_PROGR_CARD_FUNC(int addr, YES_NO yn, bool readByte, int pass=65535) : base(addr, readByte, pass)
		{
			YES_NO = yn;
			MakeFrame();
		}
	}
}
