using Bellarel.Common;
using Bellarel.Utilities;
using Bellarel.Comunication.TCPFrame;
using Bellarel.Interfaces;
using System;



namespace Bellarel.Comunication.TCPFrame.Locations
{
    /// <summary>
    /// Holder for more locations related to some device.
    /// </summary>
    public abstract class LocationItem
    {
        /// <summary>
        /// Create instance.
        /// </summary>
        /// <param name="type">Location type.</param>
        /// <param name="arr">Raw location data.</param>
        public LocationItem(int type, byte[] arr)
        {
            // Only the raw bytes are stored here. Derived fields stay unset until DecodeLocation
            // runs.
            Type = type;
            Location = arr;
        }

        /// <summary>
        /// Decodes raw data.
        /// </summary>
        internal abstract void DecodeLocation();

        #region Properties

        /// <summary>
        /// Location type.
        /// </summary>
        public int Type { get; private set; }


        /// <summary>
        /// Array of data for location.
        /// </summary>
        protected byte[] Location { get; private set; }
        #endregion Properties
    }
}
