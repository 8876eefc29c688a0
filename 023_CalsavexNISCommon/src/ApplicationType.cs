/*
 * Process-wide flag: the process counts as a server until SetAsClient is called, and nothing here
 * switches it back.
 */
namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Перечисление типов приложений
    /// </summary>
    public static class ApplicationType
    {
        static bool amIClient = false;

        public static bool AmIServer
        {
            get { return !amIClient; }
        }

        public static void SetAsClient()
        {
            amIClient = true;
        }
    }
}
