// Stand-in for the ROCKEY4ND USB dongle API (vendor .NET wrapper over its native driver), which
// cannot be had here. It finds no dongle, always: every command answers "no ROCKEY found", so the
// licence falls back to License.dat or the demo licence.
namespace Rockey4NDClass
{
    public class Rockey4ND
    {
        /// <summary>ERR_NO_ROCKEY of the dongle API.</summary>
        private const uint NoRockey = 3;

        /// <summary>
        /// Runs one dongle command (find, open, read, ...); with no dongle attached every command
        /// fails with ERR_NO_ROCKEY and leaves its arguments unchanged.
        /// </summary>
        public uint Rockey(ushort function, ref ushort handle, ref uint lp1, ref uint lp2,
            ref ushort p1, ref ushort p2, ref ushort p3, ref ushort p4, byte[] buffer)
        {
            return NoRockey;
        }
    }
}
