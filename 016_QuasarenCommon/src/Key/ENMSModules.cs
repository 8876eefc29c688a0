/*
 * Module flags combine bitwise, so a value of 5 means FaceRecognition plus AdvancedExport. The
 * licence type has only Standard.
 */
using System;

namespace Quasaren.Common.Key
{
    [Flags]
    public enum ENMSModules
    {
        FaceRecognition = 1,
        LicencePlateRecognition = 2,
        AdvancedExport = 4,
        Pong = 8,
    }

    public enum LicenceType : byte
    {
        Standard = 0,
    }
}
