using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading;

namespace Calsavex.NIS.Common.Essential.EF_XmlToDb
{
    public class TorlarenAppDBContext<T> : DbContext
        where T : class
    {
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            //Entity Framework не может определить формат типов из .Net в формат данных SQL полностью, поэтому выполняем конвертацию сами
            modelBuilder.Properties<DateTime>().Configure(property => { property.HasColumnType("datetime2"); });

            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// The connection string is read from LogWrittingFactory each time a context is created.
        /// </summary>
        public TorlarenAppDBContext() : base(LogWrittingFactory.Instance.ConnectionString) { } 

        public DbSet<T> Elements { get; set; }
    }

    public class TorlarenAppDBConnection<T>
        where T : class
    {
        private static Object syncRoot = new Object();
        /// <summary>
        /// The semaphore is static per closed generic type, so each T allows at most 100 concurrent
        /// database calls, separate from other types.
        /// </summary>
        private static SemaphoreSlim _sem = new SemaphoreSlim(100);

        /// <summary>
        /// метод получения списка элементов
        /// </summary>
        /// <returns></returns>
        public List<T> getElements()
        {
            Exception saveException = null;
            List<T> ret = null;
            _sem.Wait();
            try
            {
                using (var layouts = new TorlarenAppDBContext<T>())
                {
                    // Replaces any SQL logging on this context with an empty handler.
                    layouts.Database.Log = s => { return; }; // blocked because report server makes hundreds of requests to DB
                    ret = layouts.Elements.ToList();
                }
            }
            catch (Exception e)
            {
                saveException = e;
                Utilities.LogsTools.AddLogToFile("TorlarenAppDBConnection getElements() " + e.ToString());
            }
            // Released on both success and failure. The saved exception is rethrown only after
            // release so the slot is not lost.
            _sem.Release();
            if (saveException != null)
            {
                throw saveException;
            }
            return ret;
        }

        /// <summary>
        /// метод сохранения списка элементов (вариант реализации с полной перезаписью базы)
        /// используется в виду недоступности точного маппинга изменения списков
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        public bool UpdateElements(List<T> elements)
        {
            // atomic - to avoid collisions (especially with alarmbar filter when deleting the bar)
            Exception saveException = null;
            bool ret = false;
            _sem.Wait();
            try
            {
                lock (syncRoot)
                using (var layouts = new TorlarenAppDBContext<T>())
                {
                    // Every existing row is marked for removal and the new list is added, and both
                    // are saved by one SaveChanges. If the save fails, neither the deletes nor the
                    // inserts are stored.
                    foreach (var element in layouts.Elements)
                        layouts.Elements.Remove(element);
                    layouts.Elements.AddRange(elements);
                    layouts.SaveChanges();
                }
                ret = true;
            }
            catch (Exception e)
            {
                saveException = e;
                Utilities.LogsTools.AddLogToFile("TorlarenAppDBConnection UpdateElements() " + e.ToString());
            }
            _sem.Release();
            if (saveException != null)
            {
                throw saveException;
            }
            return ret;
        }

        /// <summary>
        /// метод добавления элементов в список
        /// </summary>
        /// <param name="element"></param>
        public void AddElement(T element)
        {
            Exception saveException = null;
            _sem.Wait();
            try
            {
                using (var layouts = new TorlarenAppDBContext<T>())
                {
                    layouts.Database.Log = s => { return; }; // blocked because report server makes hundreds of requests to DB
                    layouts.Elements.Add(element);
                    layouts.SaveChanges();
                }
            }
            catch (Exception e)
            {
                saveException = e;
                Utilities.LogsTools.AddLogToFile("TorlarenAppDBConnection AddElement() " + e.ToString());
            }
            _sem.Release();
            if (saveException != null)
            {
                throw saveException;
            }
        }
    }
}
