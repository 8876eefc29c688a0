/*
 * Grants every device and element by answering true to both checks, whatever the saved lists hold.
 */
using System;

namespace Quasaren.Common.Base.Devices
{
	[Serializable]
	public class DevicesSaverAdmin:DevicesSaver
	{
	    public override bool isCheckedDevice(int devID)
	    {
	        return true;
	    }

	    public override bool isCheckedElement(int devID, int elementID)
	    {
	        return true;
	    }
	}
}
