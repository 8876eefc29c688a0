/*
 * Reads two option flags from a 16-bit device options word: bit 0 for the relay board and bit 1 as
 * XLM35. Other bits are kept in Value but not decoded.
 */
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using System;

namespace Calsavex.NIS.Common.Listec
{
    #region TPQ+AIO
    public class DeviceOptions : BaseStatus
    {
        public DeviceOptions(UInt16 val) : base(val)
        { }

        public Boolean RelayBoardEnabled
        {
            get
            {
                return IsBitSet(0);
            }
        }

        public Boolean XLM35
        {
            get
            {
                return IsBitSet(1);
            }
        }
    }
    #endregion
}
