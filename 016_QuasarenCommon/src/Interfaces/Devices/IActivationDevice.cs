/*
 * Declares one activation call that takes two addresses, a new password and a firmware string, and
 * returns a bool.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface IActivationDevice
    {
        bool ActivateDevice(string ip, string slaveIp, string newPassword, string firmware);
    }
}
