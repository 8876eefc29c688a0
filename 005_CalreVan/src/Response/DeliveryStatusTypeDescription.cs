/*
 * Maps delivery status codes (status type 3) to text: exact codes are checked first, then range
 * fallbacks, then a generic default that ResponseStatus.Desc uses to decide whether to show the
 * server text.
 */
namespace CalreVan.Response
{
    public class DeliveryStatusTypeDescription : StatusTypeDescriptionBase
    {
        public DeliveryStatusTypeDescription() : base(3) { }
        
        public override string GetErrorTextByNumber(int nb)
        {
            // Stays for codes below 100 or above 999 that have no exact match, e.g. 50.
            string descr = "Error of delivery";

            switch (nb)
            {
                case 200:
                    descr = "OK";
                    break;
                case 300:
                    descr = "Unknown error";
                    break;
                case 320:
                    descr = "Congestion";
                    break;
                // 300 and 400 both give "Unknown error", which ResponseStatus.IsUnknownError also
                // flags and Desc replaces with the server Text when present.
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
                    descr = "Deleted";
                    break;
                case 406:
                    descr = "Addressee is not reachable";
                    break;
                case 407:
                    descr = "Not supported";
                    break;
                case 408:
                    descr = "Addresse unknown";
                    break;
                // 426 is the only exact code above 408, and ResponseStatus.IsErrorRequireRestart
                // lists it for delivery.
                case 426:
                    descr = "Addressee is offline";
                    break;
                default:

                    // Fallbacks: 150 and 409 give "Message has not been delivered", 250 gives
                    // "Message delivered" and 310 gives "TryAgain".
                    if (nb >= 100 && nb <= 199)
                        descr = "Message has not been delivered";

                    if (nb >= 200 && nb <= 299)
                        descr = "Message delivered";

                    if (nb >= 300 && nb <= 399)
                        descr = "TryAgain";

                    if (nb >= 400 && nb <= 999)
                        descr = "Message has not been delivered";

                    break;

            }

            return descr;
        }
    }
}
