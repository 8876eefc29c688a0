/*
 * Collection of Quality entries whose base constructor adds the given array and makes itself each
 * entry's Parent.
 */
using System;

namespace Quasaren.Common.Base.Config
{
    [Serializable]
    public class QualityCollection : ValueDescCollection<Quality>
    {
        public QualityCollection(Quality[] source)
            : base(source)
        {

        }
    }
}
