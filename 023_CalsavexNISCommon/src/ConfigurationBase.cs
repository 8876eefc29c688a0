/*
 * Base for a single-instance configuration object that Loader persists as one XML node.
 * SingletonBase supplies the instance and the shared s_syncRoot. Both Save overloads lock on
 * s_syncRoot, raise the version, and then call Loader.Save with or without the type list from
 * GetTypes, depending on UseTypes. A derived class opts into writing a fresh default at creation
 * by overriding CreateAlways, and into extra serializer types by overriding UseTypes and GetTypes.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Represents the base class for the configuration represented by single XML node.
    /// </summary>
    /// <typeparam name="T">Specific configuration type.</typeparam>
    /// <typeparam name="TFactory">Specific type of the configuration factory.</typeparam>
    [Serializable]
    public abstract class ConfigurationBase<T, TFactory> : SingletonBase<T, TFactory>, IVersionable, ISaveable
        where T : ConfigurationBase<T, TFactory>, new()
        where TFactory : IInstanceFactory<T>, new()
    {
        protected static readonly Type[] s_emptyTypes = new Type[0];

        /// <summary>
        /// Raised by one on each Save call before the write, whether or not the write succeeds;
        /// XmlIgnore on Version keeps it out of the XML.
        /// </summary>
        protected int _version;


        protected ConfigurationBase()
        {
        }

        [XmlIgnore]
        public int Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public object SyncRoot
        {
            get { return s_syncRoot; }
        }

        protected virtual bool CreateAlways { get { return false; } }
        protected virtual bool UseTypes { get { return false; } }


        public virtual bool Save()
        {
            lock (SyncRoot)
            {
                NextVersion();

                if (UseTypes)
                {
                    Type[] types = GetTypes();
                    // A null type list makes Save return false without calling Loader, but the
                    // version raised above stays raised.
                    if (types == null)
                        return false;

                    return Loader.Save((T)this, types, SyncRoot, null);
                }
                else
                {
                    return Loader.Save((T)this, SyncRoot, null);
                }
            }
        }
        public virtual bool Save(string configurationPath)
        {
            lock (SyncRoot)
            {
                NextVersion();

                if (UseTypes)
                {
                    Type[] types = GetTypes();
                    if (types == null)
                        return false;

                    return Loader.Save((T)this, types, SyncRoot, configurationPath);
                }
                else
                {
                    return Loader.Save((T)this, SyncRoot, configurationPath);
                }
            }
        }
        protected virtual Type[] GetTypes()
        {
            return s_emptyTypes;
        }
        /// <summary>
        /// When isDefault is true and CreateAlways is overridden to true, the new instance is
        /// written out at once through the parameterless Save.
        /// </summary>
        protected override void OnInstanceCreated(bool isDefault)
        {
            if (isDefault && CreateAlways)
                Save();
        }

        protected void NextVersion()
        {
            _version++;
        }
    }
}
