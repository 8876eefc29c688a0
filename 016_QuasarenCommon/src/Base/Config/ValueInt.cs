/*
 * Named int value that sorts by its number rather than by its name.
 */
namespace Quasaren.Common.Base.Config
{
    /// <summary>
    /// Implement ValuDescObj for int value.
    /// </summary>
    public class ValueInt : ValueDescObj
    {
        public ValueInt(string name, int val) : base(name, val)
        {
        }

        public new int Val
        {
            get { return (int) val; }
        }

        /// <summary>
        /// Two ValueInt objects order by Val, e.g. 3 against 7 gives -1. A plain int gives 0 only
        /// when equal, and every other case, including a different int or null, gives -1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            int res = -1;
            if (obj is ValueInt)
            {
                var other = (ValueInt) obj;
                if (Val > other.Val)
                    return 1;
                if (Val < other.Val)
                    return -1;
                return 0;
            }
            else if (obj is int)
            {
                if (Val == (int) obj)
                    return 0;
            }

            return res;
        }
    }
}
