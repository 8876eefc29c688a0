/*
 * Serializable wrapper around a single Int32 medium ID.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class UserMedium
    {
        public Int32 MediumID { get; set; }
    }
}
