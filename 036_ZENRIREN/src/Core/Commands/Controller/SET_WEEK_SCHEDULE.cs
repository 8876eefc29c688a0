/*
 * Builds a week-schedule payload (0xB8) in the same shape as the holiday one: password bytes, the
 * schedule number low byte first, then one BCD byte per entry.
 */
using System.Linq;
using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Static;

namespace ZENRIREN.Core.Commands.Controller
{
	internal class SET_WEEK_SCHEDULE : VALBEBEX_COMMAND_FRAME_BASE
	{
		private int[] ScheduleArray = new int[84];
		private byte[] ScheduleArratConverted = new byte[84];
		private byte[] bytee = new byte[1];

		private int _nWeek;

		protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.SET_WEEK_SCHEDULE;

		protected override byte[] Data
		{
			get { 
				// The length tracks the supplied array rather than the 84-entry initializer, so 84
				// entries make an 88-byte payload. Entries are converted again on every read of
				// Data.
				ScheduleArratConverted = new byte[ScheduleArray.Length];
				for (int c = 0; c < ScheduleArray.Length; c++)
				{
					bytee = ValbeBexStaticTools.ToBcd(ScheduleArray[c], 1);
					ScheduleArratConverted[c] = bytee[0];
				}
				return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)(_nWeek), (byte)(_nWeek >> 8) }.Concat(ScheduleArratConverted).ToArray();
			}
		}

		public SET_WEEK_SCHEDULE(int addr, int nWeek, int[] schedule, bool readByte, int pass=65535) : base(addr, readByte, pass)
		{
			_nWeek = nWeek;
			ScheduleArray = schedule;

			MakeFrame();
		}
	}
}
