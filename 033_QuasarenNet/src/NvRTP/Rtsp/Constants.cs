/*
 * Supplies the protocol version strings that the command constructors write into their request
 * lines; each is a static read-only property returning a fixed literal.
 */
namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// Summary description for Constants.
    /// </summary>
    public class Constants
    {
        public Constants()
        {

        }

        public static string RTSPVersion
        {
            get
            {
                return "RTSP/1.0";
            }
        }
        public static string HTTPVerion
        {
            get
            {
                return "HTTP/1.0";
            }
        }
    }
}
