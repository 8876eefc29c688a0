/*
 * Describes a recognised licence plate and its access-list class; the log text is the plate number
 * with a leading space.
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Data
{
    public enum LprAccessListType
    {
        BlackList,
        WhiteList,
        NotInList,
        /// <summary>
        /// NotSpecified is -1, so an unset LType reads as BlackList (0), not NotSpecified.
        /// </summary>
        NotSpecified = -1
    }
    [Serializable]
    public class PlateData : IDetectionData
    {
        public LprAccessListType LType;
        public string LicenseNumber;
        public string Country;
        public string ImageString;

        public string LogMessage => $" {LicenseNumber}";
    }
}
