/*
 * Maps acceptance status codes (status type 1) to text: exact codes are checked first, then range
 * fallbacks, then a generic default.
 */
namespace CalreVan.Response
{
    public class AcceptanceStatusTypeDescription : StatusTypeDescriptionBase
    {
        public AcceptanceStatusTypeDescription() : base(1) { }
        
        public override string GetErrorTextByNumber(int nb)
        {
            // Returned only when no exact code or range matches, e.g. -5 or 1200;
            // ResponseStatus.Desc swaps this text for the server's Text when one is present.
            string descr = "Error of acceptance";

            switch (nb)
            {
                case 200:
                    descr = "OK";
                    break;
                case 300:
                    // ResponseStatus.Desc also compares against "Unknown error", so changing this
                    // string changes when the server text is shown.
                    descr = "Unknown error";
                    break;
                case 320:
                    descr = "Congestion";
                    break;
                case 400:
                    descr = "Unknown error";
                    break;
                case 401:
                    descr = "Communication error";
                    break;
                case 402:
                    descr = "Licence error";
                    break;
                case 403:
                    descr = "Message not understood";
                    break;
                case 404:
                    descr = "Address not understood";
                    break;
                case 405:
                    descr = "Addresse unknown";
                    break;
                case 406:
                    descr = "Not supported";
                    break;
                case 407:
                    descr = "Client not registred";
                    break;
                case 408:
                    descr = "OAP version mismatch";
                    break;
                default:

                    // Ranges apply only to codes not listed above: 150 gives "Message not
                    // accepted", 250 "MessageAccepted", 310 "TryAgain" and 500 "Message not
                    // accepted".
                    if (nb >= 0 && nb <= 199)
                        descr = "Message not accepted";

                    if (nb >= 200 && nb <= 299)
                        descr = "MessageAccepted";

                    if (nb >= 300 && nb <= 399)
                        descr = "TryAgain";

                    if (nb >= 300 && nb <= 399)
                        descr = "TryAgain";

                    // Codes 409 to 999 land here because 400 to 408 are matched exactly.
                    if (nb >= 400 && nb <= 999)
                        descr = "Message not accepted";

                    break;

            }

            return descr;
        }
    }
}
