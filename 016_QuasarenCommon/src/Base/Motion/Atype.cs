/*
 * Numeric codes for the kinds of alarm and analytics event a device reports. Values are set
 * explicitly and sit in blocks with gaps between them: 0-12, 18-28, 51-52, 100-103, 120-121,
 * 130-133, and TestEvent at 200. A new kind therefore needs an unused number chosen by hand.
 */
namespace Quasaren.Common.Base.Motion
{
    public enum Atype
    {
        /// <summary>
        /// Unknown is -1, so the zero default of an unset Atype field reads as MotionDetection, not
        /// Unknown.
        /// </summary>
        Unknown = -1,
        MotionDetection = 0,
        Perimeter = 1,
        SingleVirtualFence = 2,
        DoubleVirtualFence = 3,
        Loiter = 4,
        MultiLoiter = 5,
        ObjectLeft = 6,
        ObjectRemoved = 7,
        AbrnormalSpeed = 8,
        Converse = 9,
        IllegalParking = 10,
        SignalBad = 11,
        ObjectProtection = 12,
        Traffic = 18,
        ObjectsCounting = 19,
        CrossCounting = 20,
        PedestrianDetection = 21,
        PeopleIntrusion = 22,
        FaceDetection = 23,
        FaceDetectionWithThermal_NoMeasurement = 24,
        FaceDetectionWithThermal_MeasurementError = 25,
        FaceDetectionWithThermal_LowTemperature = 26,
        FaceDetectionWithThermal_WithNormalTemperature = 27,
        FaceDetectionWithThermal_HighTemperature = 28,
        RegionEntrance = 51,
        RegionExit = 52,
        VideoAbnormality = 100,
        SceneChange = 101,
        ClarityAbnormal = 102,
        ColorAbnormal = 103,
        AudioAlarm = 120,
        PirSensor = 121,
        LprNotSpecified = 130, // lpr blok result
        LprBlackList = 131,
        LprWhiteList = 132,
        LprNotInList = 133,
        /// <summary>
        /// An event a device sends to test the analytics inputs.
        /// </summary>
        TestEvent = 200
    }
}
