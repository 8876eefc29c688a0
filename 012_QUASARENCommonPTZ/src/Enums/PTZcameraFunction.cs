namespace Quasaren.Common.Enums.PTZ
{
    /// <summary>
    /// Camera function of a PTZ command. The serial drivers (PTZ.Packet) take the value as their
    /// function byte: 0 stop, 1 pan/tilt/zoom move, 16-19 iris and focus, 48/49 preset go/set,
    /// 80-82 menu. Values no serial protocol handles give no packet; the HTTP drivers read the names.
    /// </summary>
    public enum PTZcameraFunction
    {
        Stop = 0,
        Direction = 1,
        IrisClose = 16,
        IrisOpen = 17,
        FocusingNear = 18,
        FocusingFar = 19,
        AutoFocusing = 20,
        BackLightOn = 24,
        BackLightOff = 25,
        Preset_shot_FullScreen_Rect = 40,
        Preset_shot_FullScreen_Circle = 41,
        Preset_shot_Full_Rect = 42,
        Preset_shot = 48,
        Preset_set = 49,
        MenuOpen = 80,
        MenuEnter = 81,
        MenuClose = 82,
        Home = 96,
        movePatern = 97,
        moveTour = 98,
        moveAutoScan = 99,
        S_Joy = 112,
        S_Joy_Internet = 113,
        NONE = 255,

        none = NONE,
        FocusNear = FocusingNear,
        FocusFar = FocusingFar,
        moveToPreset = Preset_shot,
        moveHome = Home,
        moveFocusAuto = AutoFocusing,
    }
}
