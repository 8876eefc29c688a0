using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    /// <summary>
    /// Represents interface to read or write bytes array from device
    /// </summary>
    public interface IData
    {
        /// <summary>
        /// Fills the object from a configuration byte list. The bool reports whether that
        /// succeeded.
        /// </summary>
        bool FromArrayConfig(List<byte> data);
    }
}
