/*
 * Holds one device ID plus the IDs of its elements, as a serializable record that DevicesSaver
 * keeps one of per device.
 */
using System;
using System.Collections.Generic;

namespace Quasaren.Common.Base.Devices
{
	[Serializable]
	public class DeviceSaver
	{
		private int deviceID;
		public int	DeviceID {
			get {
				return this.deviceID ;
			}
			set {
				this.deviceID = value ;
			}
		}

  	    #region List <int>  ElementIDList
        /// <summary>
        /// Starts as an empty list, so a new entry accepts element IDs without a null check.
        /// </summary>
        private List <int>  elementIdList = new List <int>();

	    public List <int>  ElementIDList
	    {
	        get
	        {
	            return elementIdList;
	        }
	        set
	        {
	            elementIdList = value;
	        }
	    }
	    #endregion


        

        public DeviceSaver()
		{
		}
		public DeviceSaver(int devID)
		{
			deviceID = devID;
		}
	}
}
