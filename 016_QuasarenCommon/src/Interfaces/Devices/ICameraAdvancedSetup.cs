/*
 * Declares one parameterless query that returns a StreamConfiguration object.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Enums;
using Quasaren.Common.Interfaces.Decoder;

namespace Quasaren.Common.Interfaces.Devices
{
    public interface ICameraAdvancedSetup
    {
        StreamConfiguration GetStreamConfiguration();
    }
}
