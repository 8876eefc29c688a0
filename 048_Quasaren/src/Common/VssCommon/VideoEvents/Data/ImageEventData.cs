/*
 * Pairs a Base64 image with an identifier; a null Id logs as an empty string.
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Data
{
    [Serializable]
    public class ImageEventData : IDetectionData
    {
        public string Base64Image;
        public string Id;

        public virtual string LogMessage => Id??"";
    }
}
