/*
 * Declares the handler signature for motion events, a one-byte shape code for motion regions with
 * Unkown 0 as default, and numbered thermal event kinds.
 */
using System;
using System.Drawing;

namespace Quasaren.Common.Base.Motion
{
    public delegate void MotionEventHandler(object sender, MotionEventArgs e);

    [Serializable]
    public enum MotionRegionType : byte
    {
        Unkown = 0,
        Rectangle = 1,
        Polygon = 2,
        Bitmap = 3
    }

    public enum ThermalEventType
    {
        TemperatureWarning = 0,
        TemperatureAlarm,
        DiffWarning,
        DiffAlarm,
        BodyTemperatureAlarm
    }
}
