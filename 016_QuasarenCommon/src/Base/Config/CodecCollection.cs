/*
 * Collection of Codec entries whose base constructor adds the given array and makes itself each
 * codec's Parent.
 */
using System;

namespace Quasaren.Common.Base.Config
{
    [Serializable]
    public class CodecCollection : ValueDescCollection<Codec>
    {
        public CodecCollection(Codec[] source)
            : base(source)
        {

        }
    }
}
