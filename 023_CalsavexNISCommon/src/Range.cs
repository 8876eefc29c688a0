using System;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A block of values from Minimum to Maximum, both included (a batch of reserved ids).
    /// </summary>
    [Serializable]
    public class Range<T> where T : IComparable<T>
    {
        public T Minimum { get; set; }

        public T Maximum { get; set; }
    }
}
