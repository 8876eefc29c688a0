/*
 * Two uint fields in order, 8 bytes in all, which is the shape of the Win32 LASTINPUTINFO record.
 * Win32 requires cbSize to hold that size before it fills dwTime.
 */
namespace Calsavex.NIS.Common.ClientSide
{
    internal struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }
}
