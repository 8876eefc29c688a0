/*
 * Requires a settable DeviceId; Int64 matches the long implementers declare.
 */
using System;

namespace Logs
{
    public interface IDevice
    {
        Int64 DeviceId { get; set; }
    }
}
