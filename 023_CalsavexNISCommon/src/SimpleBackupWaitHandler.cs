/*
 * A static registry of backup elements, keyed by type, that blocks them all before a backup and
 * releases them afterwards. BlockAll calls Block on each element. UnblockAll first waits until
 * every element's SaveWaitHandler is signalled, then calls Unblock on each.
 */
using System;
using System.Threading;

using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Calsavex.NIS.Common
{
    public static class SimpleBackupWaitHandler
    {
        
        private  static Dictionary<Type, IBackupElement> backupElements = new Dictionary<Type, IBackupElement>();

      public static void AddBackupHandler(Type t, IBackupElement repo)
      {
          // A second registration for the same type is ignored, and the first element is kept.
          if (!backupElements.ContainsKey(t))
              backupElements.Add(t, repo);
      }
        public static IBackupElement GetBackupHandler(Type type)
        {
            // Indexing throws KeyNotFoundException for a type that was never registered.
            return backupElements[type];
        }

        public static void BlockAll()
        {
            foreach(KeyValuePair<Type, IBackupElement> entry in backupElements )
            {
                entry.Value.Block();
            }
        }
      

        public static void UnblockAll()
        {
            ManualResetEvent[] waitHandles = backupElements.Values.Select(x => x.SaveWaitHandler).ToArray();
           
            if (waitHandles != null)
            {
               
                WaitHandle[] toWait = waitHandles;
                if(WaitHandle.WaitAll(toWait))
                foreach (KeyValuePair<Type, IBackupElement> entry in backupElements)
                {
                    entry.Value.Unblock();
                }
            }
        }
    }
}
