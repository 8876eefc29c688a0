/*
 * Gives Entity Framework access to the log and additional-information sets. setConnectionString
 * must run before any instance is built, since the constructor hands the stored static string to
 * DbContext.
 */
using System.Data.Entity;
using System.Data.SqlClient;



namespace Calsavex.NIS.Common
{
    public class LogContex : DbContext
    {
        public static void setConnectionString(string connectionStr)
        {
            LogContex.connectionString = connectionStr;
        }
        private static string connectionString { get; set; }

        public LogContex()
            : base(connectionString)
        {

        }

        public DbSet<Log> logList { get; set; }
        public DbSet<AdditionalLogInformation> additionalLogList { get; set; }           
    }
}
