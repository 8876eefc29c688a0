using Calsavex.NIS.Common.Essential;
using System.Linq;
using System.Xml.Serialization;		//loader.save

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Format of synchonus logs writting. by default InFile.
    /// Then System know: database exist -> InDataBase, else when database connection lost InFile.
    /// </summary>
    public class LogWrittingFactory
    {
        private static LogWrittingFactory singleton = null;
        private static object obInstance = new object();

        /// <summary>
        /// singleton realization.
        /// </summary>
        public static LogWrittingFactory Instance
        {
            // Double-checked lock so that concurrent first reads load the settings only once.
            get
            {
                if (singleton == null)
                {
                    //to make sure that in multi-threading cases we will initiate singleton only one time.
                    lock (obInstance)
                    {
                        if (singleton == null)
                        {
                            singleton = Load();
                        }
                    }
                }
                return singleton;
            }
        }
        internal void setDefaultConnectionString()
        {

			Instance.ConnectionString = "Data Source=.\\;Initial Catalog=VENODB;User ID=root;Password=YOUR_PASSWORD";
		}

        /// <summary>
        /// With no saved settings, logs go to files by default and the other numeric values stay at
        /// zero.
        /// </summary>
        private static LogWrittingFactory Load()
        {
            var instanse = Loader.Load<LogWrittingFactory>();
            if (instanse == null)
            {
                instanse = new LogWrittingFactory()
                {
                    IsToDataBase = false,
                };
            }
            return instanse;
        }

        public bool IsToDataBase { get; set; }

        public string ConnectionString { get; set; }

        /// <summary>
        /// This property is used to calculate timeout for request.
        /// Usually it is multiplued with some number.
        /// </summary>
        public int TimeOutToGetLog { get; set; }

        /// <summary>
        /// Whee overfiew of this amount of logs, client should write it into DataBase immediatelly.
        /// </summary>
        public int MaxAmountOfLogsToSave { get; set; }

        /// <summary>
        /// When client was requested from server server will wait TimeOutToWaitForSave.
        /// if data no came during that time server will do safirity save of logs and give client new request.
        /// during this save after server will wait some time for client to send back this log, and if not do next save.
        /// </summary>
        public int TimeOutToWaitForSave { get; set; }

        public void Save()
        {
            Loader.Save(this);
        }

        /// <summary>
        /// A new writer is created on every call, chosen by IsToDataBase at that moment.
        /// </summary>
        internal ILogWriter getLogWritter()
        {
            if (IsToDataBase)
            {
                return new WriteOneByEF();
            }
            else
            {
                return new WriteByOpenFilePerDay();
            }
        }
    }
}
