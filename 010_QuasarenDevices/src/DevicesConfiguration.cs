/*
 * Holds a list of Device objects, marked serializable, that starts empty or is filled from a given
 * collection.
 */
using System.Collections.Generic;
using Quasaren.Common.Interfaces;

namespace Quasaren.Devices
{
    [System.Serializable]
    public class DevicesConfiguration : IConfigurationSave
	{
        private List<Device> items = new List<Device>();

        public DevicesConfiguration()
		{
		}

        public DevicesConfiguration(ICollection<Device> devs)
        {
            // Adds the given devices to the initially empty list; a null collection makes AddRange
            // throw.
            Items.AddRange(devs);
        }
        
        public List<Device> Items
		{
			get { return items; }
			set { items = value; }
		}
	}
}
