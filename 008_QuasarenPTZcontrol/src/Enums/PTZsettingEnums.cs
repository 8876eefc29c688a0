namespace Quasaren.Common.Enums.PTZ
{
    /// <summary>
    /// Where a camera's PTZ settings are made; DvrSetting: on the recorder.
    /// </summary>
    public enum PTZmode
    {
        DvrSetting
    }

    /// <summary>
    /// Line the PTZ packets are sent over.
    /// </summary>
    public enum PTZsending
    {
        lineRS485
    }
}
