/*
 * Base class for configurations that hold a single record of TItem in item. In database logging
 * mode, the record comes from the first row its table returns and is written back as a one-element
 * update. Otherwise saving falls to the base configuration. After creation, item is filled from
 * LoadDefault if it is still null, and the instance is registered with SimpleBackupWaitHandler
 * under its runtime type.
 */
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using System.Linq;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq.Expressions;
using System.Threading;
using System.Xml.Serialization;


namespace Calsavex.NIS.Common
{
    public abstract class OneItemConfigurationBaseInDB<TConfiguration, TItem, TFactory>
        : ConfigurationBase<TConfiguration, TFactory>, IDBLoader, ITransferXmlToDb, IBackupElement
        where TConfiguration : OneItemConfigurationBaseInDB<TConfiguration, TItem, TFactory>, new()
        where TItem : class
        where TFactory : IInstanceFactory<TConfiguration>, new()
    {

        protected abstract TItem LoadDefault();
        public TItem item { get; set; }

        public ManualResetEvent SaveWaitHandler
        {
            get
            {
                return new ManualResetEvent(true);
            }
        }

        public virtual void BeforeSave()
        {
            if (ApplicationType.AmIServer)
                SaveWaitHandler.WaitOne();
        }

        public void LoadFromDB()
        {
            TorlarenAppDBConnection<TItem> tmpEFdb = new TorlarenAppDBConnection<TItem>();
            // Only the first row is used. An empty table leaves item with the LoadDefault values,
            // which are not written to the database here.
            TItem tmp = tmpEFdb.getElements().FirstOrDefault();
            if (tmp == null)
            {
                item = LoadDefault();
                return;
            }

            item = tmp;
        }

        public override bool Save()
        {
            if (LogWrittingFactory.Instance.IsToDataBase)
                return SaveToDB();
            return base.Save();
        }

        private bool SaveToDB()
        {
            TorlarenAppDBConnection<TItem> tmpEFdb = new TorlarenAppDBConnection<TItem>();
            // The whole record is sent as a one-element list, and the result of UpdateElements is
            // what Save returns in database mode.
            return tmpEFdb.UpdateElements(new List<TItem>() { item });
        }

        /// <summary>
        /// Runs after the factory has built the instance, so a default or Loader-built instance
        /// also gets item from LoadDefault when nothing was loaded.
        /// </summary>
        protected override void OnInstanceCreated(bool isDefault)
        {
            if (item == null)
            {
                item = LoadDefault();
            }
            SimpleBackupWaitHandler.AddBackupHandler(this.GetType(), this);
            base.OnInstanceCreated(isDefault);
        }

        /// <summary>
        /// Copies the current record into the database, using LoadDefault when none was loaded. The
        /// save result is discarded.
        /// </summary>
        public void TransferXmlConfigurationToDB()
        {
            if (item == null)
                item = LoadDefault();
            SaveToDB();
        }

        public void Block()
        {
            if (this.SaveWaitHandler != null)
                this.SaveWaitHandler.Reset();
        }

        public void Unblock()
        {
            if (this.SaveWaitHandler != null)
                this.SaveWaitHandler.Set();
        }
    }
}
