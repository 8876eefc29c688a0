/*
 * Keeps an item configuration that can be stored in a database as well as through the base class.
 * Items of type TItem are converted by collectionConv into TToMap records, which a
 * TorlarenAppDBConnection reads or writes. Both Save overloads first call SaveWaiting. They then
 * take the database path when LogWrittingFactory.Instance.IsToDataBase is true, and use the base
 * save otherwise. TransferXmlConfigurationToDB pushes the current Items to the database whatever
 * that flag says.
 */
using Calsavex.NIS.Common.DataConverters;
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    public abstract class ItemsConfigurationFromDataBase<TConfiguration, TItem,TToMap> : ItemsConfigurationBase<TConfiguration, TItem, ManagerLoader<TConfiguration>>, IDBLoader, ITransferXmlToDb
        where TConfiguration : ItemsConfigurationFromDataBase<TConfiguration, TItem, TToMap>, new()
        where TItem : class, Entities.IElement
        where TToMap : XmlConfiguration, new()
    {

        /// <summary>
        /// ładuje ItemsConfigurationBase z bazy danych
        /// </summary>
        public virtual void LoadFromDB()
        {
            // Replaces Items as a whole with the converted database rows; unlike SaveToDB, no lock
            // is taken here.
            TorlarenAppDBConnection<TToMap> conn = new TorlarenAppDBConnection<TToMap>();
            List<TToMap> elements = conn.getElements();
            var converted = collectionConv.Convert(elements);
            Items = converted.ToList();
        }


        /// <summary>
        /// zapisuje elementy listy items do DB
        /// </summary>
        /// <param name="items"></param>
        /// <returns>czy sucessful</returns>
        public virtual bool SaveToDB(List<TItem> items)
        {
            // The SyncRoot lock serialises this method with other code that takes the same lock.
            // Items is replaced only after the database update reports success, so a failed write
            // leaves the in-memory list unchanged.
            lock (SyncRoot)
            {
                SaveWaiting(); //wait until changes in XMLs will be saved
                TorlarenAppDBConnection<TToMap> conn = new TorlarenAppDBConnection<TToMap>();
                List<TToMap> converted = collectionConv.Convert(items).ToList();
                bool result = conn.UpdateElements(converted);
                if (result == true)
                    Items = items;
                return result;
            }
        }

        public override bool Save(List<TItem> newItems)
        {

            SaveWaiting(); //wait until changes in XMLs will be saved
            if (LogWrittingFactory.Instance.IsToDataBase == true)
            {
                return SaveToDB(newItems);
            }
            else
                return base.Save(newItems);
        }


        public override bool Save()
        {
            SaveWaiting(); //wait until changes in XMLs will be saved
            if (LogWrittingFactory.Instance.IsToDataBase == true)
            {
                return SaveToDB(this.Items);
            }
            else
                return base.Save();

        }
        public virtual void TransferXmlConfigurationToDB()
        {
            // The conversion works on a copy of Items, so the list it converts cannot change
            // during the transfer. The update result is ignored.
            List<TItem> itCopy = this.Items.ToList();
            List<TToMap> innCopy = collectionConv.Convert(itCopy).ToList();
            TorlarenAppDBConnection<TToMap> conn = new TorlarenAppDBConnection<TToMap>();
            conn.UpdateElements(innCopy);
        }

        protected CollectionConverter<TItem, TToMap> collectionConv
            = new CollectionConverter<TItem, TToMap>
            (new GenericToXmlConfiguration<TItem, TToMap>());
    }
}
