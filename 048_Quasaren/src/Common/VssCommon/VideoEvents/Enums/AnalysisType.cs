/*
 * Lists analytics kinds with explicit numeric codes that are neither contiguous nor declared in
 * numeric order; for example, the temperature codes 132 to 136 come before 51. Face is an alias of
 * FaceDetection, so both names stand for 23 and ToString gives only one of them. Unknown is -1, so
 * an unset field reads as Motion (0), not Unknown.
 */
using Quasaren.Common.VssCommon.VideoEvents.Enums;

namespace Quasaren.Common.VssCommon.VideoEvents.Enums
{
    public enum AnalysisType
    {
        Unknown = -1,
        Motion = 0,
        Perimeter = 1,
        SingleVirtualFence = 2,
        DoubleVirtualFence = 3,
        Loiter = 4,
        MultiLoiter = 5,
        ObjectLeft = 6,
        ObjectRemoved = 7,
        AbnormalSpeed = 8,
        Converse = 9,
        IllegalParking = 10,
        SignalBad = 11,
        ObjectProtection = 12,

        CountingByArea = 18,
        ObjectsCounting = 19,
        CrossCounting = 20,
        PedestrianDetection = 21,
        PeopleIntrusion = 22,
        FaceDetection = 23,
        Face = FaceDetection,
        ThermalFaceDetection = 24,

        TemperatureWarning = 132,
        TemperatureAlarm = 133,
        TemperatureDifferenceWarning = 134,
        TemperatureDifferenceAlarm = 135,
        TemperatureFaceDetection = 136,

        RegionEntrance = 51,
        RegionExit = 52,
        VideoAbnormality = 100,
        SceneChange = 101,
        ClarityAbnormal = 102,
        ColorAbnormal = 103,
        LensShade = 104,
        AudioAlarm = 120,
        PirSensor = 121,
        Lpr6500 = 130,
        Lpr = 131,
    };
};
