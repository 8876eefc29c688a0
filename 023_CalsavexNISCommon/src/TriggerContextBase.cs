/*
 * Base for everything offered to trigger conditions: an optional source object and a numeric id,
 * both fixed at construction.
 */
namespace Calsavex.NIS.Common
{
    public abstract class TriggerContextBase
    {
        private readonly object _source;
        private readonly long _id;

        protected TriggerContextBase(object source, long id)
        {
            _source = source;
            _id = id;
        }

        public object Source
        {
            get { return _source; }
        }

        public long Id
        {
            get { return _id; }
        }
    }
}
