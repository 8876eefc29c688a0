/*
 * Hands out ids one at a time from a block held in range, with skip as the offset of the next id.
 * When no block is loaded or the block is used up, the subclass's LoadCache supplies a new one and
 * must reset skip to zero.
 */
using System;

namespace Calsavex.NIS.Common.Ids
{
    public abstract class BaseIdCache
    {
        #region ========================== Params ===============================

        protected const int size = 1000;

        protected object syncRoot = new object();

        protected Range<long> range;

        protected abstract void LoadCache();

        protected string path { get; set; }

        protected long skip;

        #endregion
        
        #region ========================== Ctor ===============================

        protected BaseIdCache()
        {
        }

        #endregion

        public abstract Range<long> GetNewIds();

        /// <summary>
        /// Makes the next GetNewId load a fresh block.
        /// </summary>
        public void clear()
        {
            skip = 0;
            range = null;
        }

        #region ========================== Public Methods ===============================

        public long GetNewId()
        {
            lock (syncRoot)
            {
                // Example: a block of 1001..2000 with skip at 1000 gives 2001 > 2000, so a new
                // block is loaded.
                if (range == null || (range != null && ((range.Minimum + skip) > range.Maximum)))
                {
                    LoadCache();
                }

                long returnValue = range.Minimum + skip;

                skip++;

                return returnValue;
            }
        }
        #endregion
    }
}
