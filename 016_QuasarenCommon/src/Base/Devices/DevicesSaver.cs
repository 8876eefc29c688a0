/*
 * Records which devices, and which elements on each device, are selected, as a serializable
 * configuration. AddDevice creates an entry for a device ID, AddElement and ElementsClear act on
 * that entry's element list, and the isChecked methods look IDs up in it. AddDevice must run first
 * for any element ID to be kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quasaren.Common.Interfaces;


namespace Quasaren.Common.Base.Devices
{
    [Serializable]
	public class DevicesSaver : IConfigurationSave
	{
       
		#region List <DeviceSaver>  Devices
	    private List<DeviceSaver> devices = new List<DeviceSaver>();
      

	    public List <DeviceSaver>  Devices
	    {
	        get
	        {
	            // A null list, whether assigned or left by deserialization, is replaced here by an
	            // empty one.
	            if (devices == null)
	            {
	                devices = new List<DeviceSaver>();
	            }
	            return devices;
	        }
	        set
	        {
	            devices = value;
	        }
	    }
	    #endregion

	    public DevicesSaver()
		{
		}

	    public bool Clear()
	    {
	        devices.Clear();
	        return true;
	    }

	    /// <summary>
	    /// Appends the element to every entry with this ID; when no entry matches, nothing is
	    /// added.
	    /// </summary>
	    public bool AddElement(int devID,int elementID)
		{
			foreach (DeviceSaver device in devices)
			{
				if (device.DeviceID == devID)
				{
					device.ElementIDList.Add(elementID);
				}
			}
			return false;
		}

		/// <summary>
		/// Duplicate IDs are refused: adding 5 twice returns true, then false, leaving one entry.
		/// </summary>
		public bool AddDevice(int devID)
		{
			foreach (DeviceSaver device in devices)
			{
				if (device.DeviceID == devID)
				{
					return false;
				}
			}
			devices.Add(new DeviceSaver(devID));
			return true;
		}

	    public void ElementsClear(int deviceID)
	    {
	        foreach (DeviceSaver device in devices)
	        {
	            if (device.DeviceID == deviceID)
	            {
	                device.ElementIDList.Clear();
	            }
	        }
	    }

        public virtual bool isCheckedDevice(int devID)
		{
			DeviceSaver devSaver = devices.Where(d => d.DeviceID == devID).FirstOrDefault();

            if (devSaver != null) return true;
            return false;
		}

        public virtual bool isCheckedElement(int devID, int elementID)
        {
            DeviceSaver dev = devices.Where(d => d.DeviceID == devID).FirstOrDefault();
            if (dev != null)
            {
                // Maps a matching element to its owning entry, so null means no match: for
                // elements [3, 7], ID 7 yields the entry and true, while ID 4 yields null and
                // false.
                var devSaver = dev.ElementIDList.Where(f => f == elementID).Select(f => dev).FirstOrDefault();
                if (devSaver != null) return true;
            }
            return false;
        }

	}
}
