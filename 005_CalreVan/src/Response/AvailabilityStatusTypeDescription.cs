/*
 * Maps availability status codes (status type 2) to presence or absence text: exact codes are
 * checked first, then the 2xx and 4xx ranges.
 */
namespace CalreVan.Response
{
    public class AvailabilityStatusTypeDescription : StatusTypeDescriptionBase
    {
        public AvailabilityStatusTypeDescription() : base(2) { }
        
        public override string GetErrorTextByNumber(int nb)
        {
            // Kept for codes outside 200-299 and 400-499 that have no exact match, e.g. 300; Desc
            // then prefers the server Text.
            string descr = "Error of availability";

            switch (nb)
            {
                case 200:
                    descr = "Presence";
                    break;
                case 203:
                    descr = "Busy";
                    break;
                case 400:
                    descr = "General absence";
                    break;
                case 401:
                    descr = "Not disturb";
                    break;
                case 402:
                    descr = "Manual absence";
                    break;
                case 403:
                    descr = "On meeting";
                    break;
                case 404:
                    descr = "On storage rack";
                    break;
                case 405:
                    descr = "Deprecated";
                    break;
                default:

                    // 201 gives "Presence" and 450 gives "Absence". 405 is matched exactly as
                    // "Deprecated", which ResponseStatus.IsError counts as an error, since it
                    // accepts only 200-404.
                    if (nb >= 200 && nb <= 299)
                        descr = "Presence";

                    if (nb >= 400 && nb <= 499)
                        descr = "Absence";

                    break;
            }

            return descr;
        }
    }
}
