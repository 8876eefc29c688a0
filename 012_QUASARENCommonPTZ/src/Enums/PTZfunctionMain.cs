namespace Quasaren.Common.Enums.PTZ
{
    /// <summary>
    /// Kind of PTZ request. Only CameraControl (0) makes PTZ.Packet build a serial packet;
    /// Supplementary goes to a remote server's camera, notDefined leaves the choice to the receiver.
    /// </summary>
    public enum PTZfunctionMain
    {
        CameraControl = 0,
        Supplementary = 1,
        notDefined = 255,

        CONTROL_CAM = CameraControl,
    }
}
