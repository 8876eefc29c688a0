/*
 * Migrates devices that implement IMigrable. The single-device method refuses unsupported
 * firmware, asks for confirmation unless silent, runs Migrate and reports a failure. The bulk
 * method asks once, then migrates each IMigrable device silently one after another, and returns
 * false if any one fails.
 */
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Forms.NBase_GUI.Forms;
using static Quasaren.Common.Root;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Quasaren.Common.Static
{
    public static class Migration
    {
        public static async Task<bool> MigrateDeviceUpAsync(IDevice device, bool silentMode = false)
        {
            // A device that is not IMigrable skips the firmware check and yields a false result
            // below.
            if (device is IMigrable)
                if ((device as IMigrable).FirmwareIsSupported() == false)
                {
                    if (!silentMode)
                        NMessageBox.ShowF(StaticTexts.text_firmwareUnsupported);
                    return false;
                }
            // Silent mode skips the confirmation; answering No returns false without migrating.
            if (silentMode || NMessageBox.ShowF(StaticTexts.text_doYouWantToMigrateToNewerVersion, StaticTexts.text_CaptionWarning, Forms.NBase_GUI.Forms.NMessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                bool rslt = device is IMigrable && await (device as IMigrable).Migrate();
                if (!rslt && !silentMode)
                    NMessageBox.ShowF(StaticTexts.text_errorDuringMigration);
                return rslt;
            }
            return false;
        }

        public static async Task<bool> MigrateAllDeviceUpAsync()
        {
            // Starts true, so declining the prompt or having no migrable devices returns true.
            bool rslt = true;
            if (NMessageBox.ShowF(StaticTexts.text_MigrateAllCompatibleDevices, StaticTexts.text_CaptionWarning, Forms.NBase_GUI.Forms.NMessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                var devices = BaseQuasarenRoot.Devices.Devices.Where(d => d is IMigrable).ToList();
                foreach (var d in devices)
                {
                    if (d != null)
                    {
                        // A failure only clears the result; the loop goes on with the remaining
                        // devices, awaiting each in turn.
                        if (!await MigrateDeviceUpAsync(d, true)) rslt = false;
                    }
                }
            }
            return rslt;
        }

    }
}
