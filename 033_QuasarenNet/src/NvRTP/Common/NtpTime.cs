using System;

namespace Quasaren.Net.NvRTP.Common
{
	public class NtpTime
	{
		/// <summary>
		/// The high 32 bits hold whole seconds since 1900. The low 32 bits hold the millisecond
		/// part, 0 to 999. Example: 1.5 s gives 0x1000001F4.
		/// </summary>
		public static ulong GetNtpTime(System.DateTime time)
		{
			TimeSpan ts = (time - TimeZero);
			ulong retVal = (ulong)ts.TotalSeconds;
			retVal <<= 32;
			retVal |= (uint)ts.Milliseconds;
			return retVal;
		}
		public static uint GetNtpSeconds(System.DateTime time)
		{
			TimeSpan ts = (time - TimeZero);
			return (uint)ts.TotalSeconds;
		}

		/// <summary>
		/// No time zone conversion is applied to inputs.
		/// </summary>
		public static readonly DateTime TimeZero = new DateTime(1900, 1, 1, 0, 0, 0);
	}
}
