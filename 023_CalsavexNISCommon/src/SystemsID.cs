/*
 * Serializable wrapper around a single Int32 system ID.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SystemsID
    {
        public Int32 SystemID { get; set; }
    }
}
