/*
 * Base for status words: holds one 16-bit raw value that subclasses read bit by bit.
 */
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using System;
using Utilities.ExtensionMethods;

namespace Calsavex.NIS.Common.Listec
{
    #region TPQ+AIO
    public abstract class BaseStatus
    {
        #region Members
        public UInt16 Value { get; private set; }
        #endregion

        public BaseStatus(UInt16 val)
        {
            Value = val;
        }
        public Boolean IsBitSet(int BitPosition)
        {
            return Value.IsBitSet(BitPosition);
        }
        /// <summary>
        /// ORs one bit into Value. For example, Value 0x0001 with position 3 gives 0x0009.
        /// Positions 16 to 31 change nothing, because the ushort cast drops the shifted bit.
        /// </summary>
        public void setBitOnPosition(int position)
        {
            UInt16 num = (ushort)(1 << position);
            Value = (UInt16)(Value | num);
        }
    }
    #endregion
}
