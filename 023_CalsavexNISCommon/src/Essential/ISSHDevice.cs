/*
 * A device with a settable SSH port and a settable license-expired flag.
 */
namespace Calsavex.NIS.Common.Essential
{
    public interface ISSHDevice
    {
        int SshPort { get; set; }
        bool IsDeviceLicenseExpired { get; set; }
    }
}
