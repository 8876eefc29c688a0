using System;

namespace Quasaren.Net.NvRTP.Common
{
	public class NtpTime
	{
		/// <summary>
		/// The high 32 bits hold whole seconds since 1900. The low 32 bits hold the millisecond
		/// part as a fraction of 2^32. Example: 1.5 s gives 0x180000000.
		/// </summary>
		public static ulong GetNtpTime(System.DateTime time)
		{
			TimeSpan ts = (time - TimeZero);
			ulong retVal = (ulong)ts.TotalSeconds;
			retVal <<= 32;
			retVal |= (uint)(((ulong)ts.Milliseconds << 32) / 1000);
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
