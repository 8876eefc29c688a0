/*
 * Measures how long the user has gone without input, from Windows' GetLastInputInfo tick
 * subtracted from Environment.TickCount.
 */
namespace Calsavex.NIS.Common.ClientSide
{
    using System;
    using System.Runtime.InteropServices;

    public class IdleTimeFinder
    {
        [DllImport("User32.dll", EntryPoint = "GetLastInputInfo")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

        public uint GetIdleTime()
        {
            LASTINPUTINFO lastInPut = new LASTINPUTINFO();
            // cbSize must be set to the struct size before the call.
            lastInPut.cbSize = (uint)Marshal.SizeOf(lastInPut);
            GetLastInputInfo(ref lastInPut);

            return ((uint)Environment.TickCount - lastInPut.dwTime);
        }

        public TimeSpan GetIdleTimeSpan()
        {
            return TimeSpan.FromMilliseconds(GetIdleTime());
        }
    }
}
