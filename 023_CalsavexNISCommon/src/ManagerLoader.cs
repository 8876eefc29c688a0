/*
 * Creates instances of T, choosing the source from the logging mode: the database when logs go
 * there, otherwise a fresh default or Loader.Load.
 */
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using Seldelor.Utilities.Date;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Entities;
using System.Linq.Expressions;
using System.Net.NetworkInformation;

namespace Calsavex.NIS.Common
{
    public class ManagerLoader<T>
           : IInstanceFactory<T>
        where T : IDBLoader ,new()

    {
        public ManagerLoader()
        {
        }



        /// <summary>
        /// In database mode, syncRoot and forceDefault are ignored.
        /// </summary>
        public T CreateInstance(object syncRoot, bool forceDefault)
        {
            if (LogWrittingFactory.Instance.IsToDataBase)
            {
                T tmp = new T();
                tmp.LoadFromDB();

                return tmp;
            }
            else
            {
                return forceDefault ? new T() : Loader.Load<T>(syncRoot);
            }
        }


    }
}
