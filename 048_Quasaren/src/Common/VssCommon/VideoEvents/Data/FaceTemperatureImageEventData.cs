/*
 * Puts a float temperature in front of the base image log text, so 37.2 with Id "a1" logs as "37.2
 * a1".
 */
using System;

namespace Quasaren.Common.VssCommon.VideoEvents.Data
{
    [Serializable]
    public class FaceTemperatureImageEventData : ImageEventData
    {
        public float Temperature;

        public override string LogMessage => Temperature.ToString("0.0") + " " + base.LogMessage;
    }
}
