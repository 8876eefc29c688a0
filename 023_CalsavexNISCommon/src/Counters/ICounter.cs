/*
 * A named counter whose Id and Value are both of type T. It holds variable ids, which AddVariable
 * extends and CloneVariables returns as an array.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Counters
{
    public interface ICounter<T> : Entities.IIdentifiable<T>, Entities.INameable
    {
        #region properties
        ICollection<long> VariableIds { get; }
        T Value { get; }
        #endregion properties

        void AddVariable(long id);
        long[] CloneVariables();
    }
}
