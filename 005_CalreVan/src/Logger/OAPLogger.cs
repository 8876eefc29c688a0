/*
 * Gives the whole process one shared SimpleLogger instance. The static constructor creates it
 * before the class is first used.
 */
using Seldelor.Utilities.Logger.Implementation;

namespace CalreVan.Logger
{
    public class OAPLogger: SimpleLogger
    {
        public static OAPLogger Instance { get; private set; }
        static OAPLogger()
        {
            Instance = new OAPLogger();
        }
    }
}
