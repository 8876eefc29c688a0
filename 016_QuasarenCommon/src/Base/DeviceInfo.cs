/*
 * Serializable snapshot of a device: its type, name, id, an optional IP address, and the ids of
 * its cameras.
 */
using System;
using System.Collections.Generic;

using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Devices.IP;

namespace Quasaren.Common.Base
{
    [Serializable]
    public class DeviceInfo
    {
        public DeviceType devType;
        public string name;
        public int id;
        public AddressIP address = null;
        public List<int> camIds = new List<int>();

        /// <summary>
        /// This constructor leaves address null and camIds empty.
        /// </summary>
        public DeviceInfo(string name, DeviceType t, int id)
        {
            this.name = name;
            this.devType = t;
            this.id = id;
        }

        /// <summary>
        /// Copies the values from dev; the ids are taken from each channel's QuasarenId.
        /// </summary>
        public DeviceInfo(IDeviceIP dev)
        {
            // camIds keep the order in which dev.Channels enumerates them.
            this.devType = dev.Type;
            this.name = dev.Name;
            this.id = dev.QuasarenId;
            this.address = dev.Address;
            foreach (Quasaren.Common.Interfaces.Devices.ICamera cam in dev.Channels)
                this.camIds.Add(cam.QuasarenId);
        }
    }
}
