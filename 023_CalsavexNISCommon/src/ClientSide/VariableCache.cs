/*
 * Caches numeric variables by id behind a single lock. On a miss, GetVariable reloads the whole
 * set from the server through FillCache. Update inserts or replaces one variable, and
 * ClientSide.OnConnect calls Clear so a new session reloads.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common.ClientSide
{
    public class VariableCache
    {
        #region singleton
        private static VariableCache instance = new VariableCache();
        public static VariableCache Instance { get { return instance; } }
        private VariableCache()
        {
            syncRoot = new object();
            cache = new Dictionary<long, NumericVariableBase>();
        }
        #endregion

        private object syncRoot;
        private Dictionary<long, NumericVariableBase> cache;

        /// <summary>
        /// Returns a copy taken under the lock, so enumerating it is unaffected by later changes.
        /// </summary>
        public IEnumerable<NumericVariableBase> Variables { get { lock (syncRoot) { return new List<NumericVariableBase>(cache.Values); } } }

        public NumericVariableBase GetVariable(long variableId)
        {
            lock (syncRoot)
            {
                NumericVariableBase result;
                if (cache.TryGetValue(variableId, out result))
                    return result;
                // After a successful refill, an id the server did not return is stored as null.
                // Later lookups then hit that entry and return null without another server call.
                // On the server side FillCache returns false, so nothing is stored and each miss
                // returns null.
                if (FillCache() && !cache.TryGetValue(variableId, out result))
                    cache.Add(variableId, null);
                return result;
            }
        }

        public void Update(NumericVariableBase variable)
        {
            lock (syncRoot)
            {
                if (cache.ContainsKey(variable.Id))
                    cache[variable.Id] = variable;
                else
                    cache.Add(variable.Id, variable);
            }
        }

        public void Clear()
        {
            lock (syncRoot)
            {
                cache.Clear();
            }
        }

        /// <summary>
        /// Called only while holding the lock. A successful reply replaces every entry; a null
        /// reply leaves the cache unchanged.
        /// </summary>
        private bool FillCache()
        {
            if (ApplicationType.AmIServer)
                return false;
            var varList = MessagesSender.Instance.GetVariables();
            if (varList == null)
                return false;
            cache.Clear();
            foreach (var v in varList)
                cache.Add(v.Id, v);
            return true;
        }
    }
}
