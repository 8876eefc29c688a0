/*
 * Gathers configuration change flags per device and later raises change events on the matching
 * systems. ChangedElement resolves a system element to its owning device ID and merges the flag
 * into that device's entry. DeletedDevice discards a device's entry. FireEvents walks every
 * CommonSystem object that has an entry and hands it the combined flags.
 */
using System.Collections.Generic;
using System.Linq;



namespace Calsavex.NIS.Common
{
    public class ConfigurationHasChangedEventsManager
    {
        private Dictionary<long, ConfigurationChangeTypeFlag> devicesToNotify;

        public ConfigurationHasChangedEventsManager()
        {
            devicesToNotify = new Dictionary<long, ConfigurationChangeTypeFlag>();
        }

        public void ChangedElement(AppObject element, ConfigurationChangeTypeFlag changeTypeFlag)
        {
            if (element is SystemElem)
            {
                var deviceId = element.FindDeviceId(SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.ToList());

                // A device ID of zero or below means no owning device was found, so the change is
                // ignored.
                if (deviceId > 0)
                {
                    UpdateChangeTypeFlag(deviceId, changeTypeFlag);
                }
            }
        }

        /// <summary>
        /// Removing an ID that has no entry leaves the dictionary unchanged.
        /// </summary>
        public void DeletedDevice(AppObject device)
        {
            devicesToNotify.Remove(device.Id);
        }

        private void UpdateChangeTypeFlag(long keyDeviceId, ConfigurationChangeTypeFlag changeTypeFlag)
        {
            if (devicesToNotify.ContainsKey(keyDeviceId))
            {
                var currentValue = devicesToNotify[keyDeviceId];

                // Flags accumulate per device. For example, an entry holding A that then receives
                // B becomes A|B, while receiving A again leaves it as A.
                if (!currentValue.HasFlag(changeTypeFlag))
                {
                    devicesToNotify[keyDeviceId] |= changeTypeFlag;
                }
            }
            else
            {
                devicesToNotify.Add(keyDeviceId, changeTypeFlag);
            }
        }

        /// <summary>
        /// Entries stay in place after firing, so a later call fires them again together with any
        /// newly added flags.
        /// </summary>
        public void FireEvents()
        {
            foreach (var item in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<CommonSystem>().Where(
                allItems => devicesToNotify.ContainsKey(allItems.Id)))
            {
                item.FireConfigurationHasChangedEvent(devicesToNotify[item.Id]);
            }
        }

    }
}
