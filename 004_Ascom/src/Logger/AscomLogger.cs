/*
 * Exposes one shared SimpleLogger instance, created by the static constructor on first use of the
 * type.
 */
using Seldelor.Utilities.Logger.Implementation;

namespace Ascom.Logger
{
    public class AscomLogger : SimpleLogger
    {
        public static AscomLogger Instance { get; private set; }

        static AscomLogger()
        {
            Instance = new AscomLogger();
        }
    }
}
