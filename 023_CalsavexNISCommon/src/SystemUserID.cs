/*
 * Wraps one Int32 user ID and has no Serializable attribute.
 */
using System;

namespace Calsavex.NIS.Common
{
    public class SystemUserID
    {
        public Int32 UserID { get; set; }
    }
}
