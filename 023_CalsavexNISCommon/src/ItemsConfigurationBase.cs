/*
 * Generic configuration holding a list of items that is saved through Loader under SyncRoot. Each
 * instance registers itself with SimpleBackupWaitHandler under its concrete configuration type.
 * Save replaces Items, advances the version and writes the object. When UseTypes is set, it also
 * passes the distinct runtime types of the items. On a server, SaveWaiting blocks on
 * SaveWaitHandler, and Block and Unblock reset and set it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// The self-referencing constraint on TConfiguration is what lets Save cast this to
    /// TConfiguration for Loader.
    /// </summary>
    public abstract class ItemsConfigurationBase<TConfiguration, TItem, TFactory> : ConfigurationBase<TConfiguration, TFactory>, IBackupElement
        where TConfiguration : ItemsConfigurationBase<TConfiguration, TItem, TFactory>, new()
        where TFactory : IInstanceFactory<TConfiguration>, new()
    {
        #region new XmlIgnore

        [System.Xml.Serialization.XmlIgnore]
        public ManualResetEvent SaveWaitHandler => new ManualResetEvent(true);

        [System.Xml.Serialization.XmlIgnore]
        public abstract List<TItem> Items { get; set; }
        #endregion //new XmlIgnore

        #region cTor

        protected ItemsConfigurationBase()
        {
            // The key is typeof(TConfiguration), so each concrete configuration type registers
            // under its own type.
            SimpleBackupWaitHandler.AddBackupHandler(typeof(TConfiguration), this);
        }

        #endregion //cTor

        #region IBackupElement Members

        public virtual void SaveWaiting()
        {
            if (ApplicationType.AmIServer)
            {
                SaveWaitHandler.WaitOne();
            }
        }

        #endregion //IBackupElement Members

        #region Save
        public virtual bool Save(List<TItem> newItems)
        {
            // A null list is rejected, and Items and the version stay as they were.
            if (newItems == null) return false;

            try
            {
                lock (SyncRoot)
                {
                    Items = newItems;
                    // Items and the version change together inside the lock, before anything is
                    // written.
                    NextVersion();

                    if (UseTypes)
                    {
                        var types = GetTypes();
                        if (types == null)
                        {
                            // By this point Items has already been replaced and the version
                            // advanced, even though nothing is saved.
                            return false;
                        }
                        return Loader.Save((TConfiguration)this, types, SyncRoot);
                    }
                    return Loader.Save((TConfiguration)this, SyncRoot);
                }
            }
            catch (Exception)
            {
                throw ;
            }
        }
        #endregion //Save

        /// <summary>
        /// Example: items of runtime types A, B, A give {A, B}. A null Items gives the empty type
        /// array, and an exception while scanning is logged and gives null, which Save treats as
        /// failure.
        /// </summary>
        protected override Type[] GetTypes()
        {
            if (Items == null)
            {
                return s_emptyTypes;
            }

            var hashTypes = new HashSet<Type>();
            try
            {
                foreach (var item in Items)
                {
                    var type = item.GetType();
                    if (!hashTypes.Contains(type))
                    {
                        hashTypes.Add(type);
                    }
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddLogToFile("ItemsConfigurationBase GetTypes() " + ex.ToString());
                return null;
            }

            return hashTypes.ToArray();
        }

        protected override void OnInstanceCreated(bool isDefault)
        {
            if (Items == null)
            {
                // Ensures Items is never null after creation, before the base class handles the
                // new instance.
                Items = new List<TItem>();
            }

            base.OnInstanceCreated(isDefault);
        }

        public void Block()
        {
            if (SaveWaitHandler != null)
            {
                SaveWaitHandler.Reset();
            }
        }

        public void Unblock()
        {
            if (SaveWaitHandler != null)
            {
                SaveWaitHandler.Set();
            }
        }


    }
}
