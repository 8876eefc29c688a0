/*
 * Carries a detected object's type and identifier as event data, logged for example as "Person Id:
 * 7".
 */
using Quasaren.Common.VssCommon.VideoEvents.Enums;
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Data
{
    [Serializable]
    public class AoiData : IDetectionData
    {
        public ObjectType Type;
        public string Id;

        public string LogMessage => $"{Type} Id: {Id}";
    }
}
