/*
 * Device settings type with only a parameterless constructor and no state.
 */
using Calsavex.NIS.Common;

namespace KaDeSettings
{
   public class KaDe_DeviceSettings
    {
        public KaDe_DeviceSettings()
        {
        }
    }
}
