/*
 * Holds the default connection timeout, in seconds, used by KantechBaseRestParam.
 */
namespace IntegrationsCommunication.REST.KantechCommunication
{
    public class KantechRestStaticClass
    {
        public static int DefaultConnectionTimeout = 10;

    }
}
