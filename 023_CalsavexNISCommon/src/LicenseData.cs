/*
 * Plain data holder that pairs an AppObject with a ushort counter.
 */
namespace Calsavex.NIS.Common
{
    public class LicenseData 
    {
        public AppObject appObject { get; set; }
        public ushort counter { get; set; }
    }
}
