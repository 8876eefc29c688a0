/*
 * Base setup contract with one call that reloads configuration and reports a ReturnCode.
 */
using System.Drawing.Design;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface ISetup
    {
        Quasaren.Common.Enums.ReturnCode ReloadConfiguration();
    }
}
