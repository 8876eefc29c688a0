/*
 * Builds a holiday-schedule payload: two password bytes, a two-byte little-endian schedule number,
 * then each schedule entry as one BCD byte.
 */
using System.Linq;
using ZENRIREN.Core.Enums;
using ZENRIREN.Core.Static;

namespace ZENRIREN.Core.Commands.Controller
{
	internal class SET_HOLIDAY_SCHEDULE : VALBEBEX_COMMAND_FRAME_BASE
	{
		private int[] ScheduleArray = new int[64];
		private byte[] ScheduleArratConverted = new byte[64];
		private byte[] bytee = new byte[1];

		private int _nWeek;

		protected override VALBEBEX_COMMAND_BYTE Command => VALBEBEX_COMMAND_BYTE.SET_HOLIDAY_SCHEDULE;

		protected override byte[] Data
		{
			get { 
				// The output length follows the array passed to the constructor, not the 64 of the
				// initializer, so 64 entries yield 68 bytes. A null schedule throws here.
				ScheduleArratConverted = new byte[ScheduleArray.Length];
				for (int c = 0; c < ScheduleArray.Length; c++)
				{
					bytee = ValbeBexStaticTools.ToBcd(ScheduleArray[c], 1);
					ScheduleArratConverted[c] = bytee[0];
				}
				return new byte[] { (byte)Password, (byte)(Password >> 8), (byte)(_nWeek), (byte)(_nWeek >> 8) }.Concat(ScheduleArratConverted).ToArray();
			}
		}

		public SET_HOLIDAY_SCHEDULE(int addr, int nWeek, int[] schedule, bool readByte, int pass=65535) : base(addr, readByte, pass)
		{
			_nWeek = nWeek;
			ScheduleArray = schedule;

			MakeFrame();
		}
	}
}
