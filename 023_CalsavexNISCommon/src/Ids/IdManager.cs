/*
 * Lazily creates one shared IdManager that exposes the global and log id caches, so all callers
 * draw ids from the same two caches.
 */
using System;

namespace Calsavex.NIS.Common.Ids
{
    public class IdManager
    {
        // Designing the design pattern as a singleton.
        private static object syncRoot = new Object();
        private static volatile IdManager instance;

        #region ========================== Ctor ===============================

        private IdManager()
        { }

        #endregion
        
        public static IdManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new IdManager();
                        }
                    }
                }

                return instance;
            }
        }

        public GlobalIdCache GlobalId = new GlobalIdCache();
        public LogIdCache LogId = new LogIdCache();
    }
}
