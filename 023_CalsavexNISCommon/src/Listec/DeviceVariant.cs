/*
 * Holds a raw 16-bit device variant word from BaseStatus; no bits are decoded here.
 */
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using System;

namespace Calsavex.NIS.Common.Listec
{
    #region TPQ+AIO
    public class DeviceVariant : BaseStatus
    {
        public DeviceVariant(UInt16 val) : base(val)
        { }
    }
    #endregion
}
