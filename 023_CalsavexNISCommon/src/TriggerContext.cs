/*
 * Context that adds one immutable value of type T to the source and id of its base.
 */
namespace Calsavex.NIS.Common
{
    public class TriggerContext<T> : TriggerContextBase
    {
        private readonly T _value;

        public TriggerContext(object source, long id, T value) : base(source, id)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
        }
    }
}
