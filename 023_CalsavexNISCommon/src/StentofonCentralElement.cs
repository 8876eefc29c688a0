using Calsavex.NIS.Common;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Class represent Stentofon central station element.
    /// </summary>
	[System.Serializable()]
    public class StentofonCentralElement : CentralElement
    {
        /// <summary>
        /// Parameterless constructor kept for serialization.
        /// </summary>
        public StentofonCentralElement()
        { }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        /// <param name="central">object of stentofon system</param>
        public StentofonCentralElement(Stentofon central) : base(central) { }
    }
}
