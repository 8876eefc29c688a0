/*
 * Defines drive kinds as bit flags that callers can combine with bitwise OR.
 */
namespace Quasaren.Forms.FileDialog.Controls
{
    [System.Flags]
    public enum AllowedDiskType
    {
        SystemDrive = 1,
        LocalHDD = 2,
        Removable = 4,
        CDROM = 8,
        Network = 16,
        /// <summary>
        /// 255 sets all eight low bits, so it includes every flag above.
        /// </summary>
        Any = 255,

        HardDrive = SystemDrive | LocalHDD,
        FloppyDisk = Removable,
        CD = CDROM,
        NetworkDrive = Network,

    }
}
