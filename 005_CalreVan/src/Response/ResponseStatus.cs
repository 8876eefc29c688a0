/*
 * Status block of a response: a numeric type, where 1, 2 and 3 match the acceptance, availability
 * and delivery descriptions, plus a code and optional server text. Derived properties classify the
 * type and code pair and turn it into readable text through
 * ResponseStatusCodeDescription.Instance.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using CalreVan.Interfaces;

namespace CalreVan.Response
{
    [Serializable]
    [XmlRoot("Status")]
    public class ResponseStatus : IOAPContentXML
    {
        public ResponseStatus() { }

        /// <summary>
        /// A value of -1 equals the DefaultValue, so the serializer leaves the Type element out.
        /// </summary>
        [XmlElement("Type")]
        [DefaultValue(-1)]
        public int StatusType { get; set; }

        [XmlElement("Code")]
        public int StatusCode { get; set; }

        [XmlElement("Text")]
        [DefaultValue(-1)]
        public string Text { get; set; }

        [XmlAttribute("service")]
        public string Service { get; set; }

        [XmlIgnore]
        public bool IsAcceptance => StatusType == 1;
        [XmlIgnore]
        public bool IsAvailability => StatusType == 2;
        [XmlIgnore]
        public bool IsDelivery => StatusType == 3;
        [XmlIgnore]
        public OAPMessageAction MessageType => OAPMessageAction.OAXMLResponseStatus;
        [XmlIgnore]
        public bool IsError
        {
            get
            {
                if (IsAcceptance && StatusCode >= 200 && StatusCode <= 299)
                    return false; // 200-299 OK
                // Availability codes up to 404 are not errors, e.g. type 2 code 403, while type 2
                // code 405 is. Any type other than 1 to 3 is always an error.
                if (IsAvailability && StatusCode >= 200 && StatusCode <= 404)
                    return false; // 200-299 OK, 400-404 contain information about availability
                if (IsDelivery && StatusCode >= 200 && StatusCode <= 299)
                    return false; // 200-299 OK
                return true;
            }
        }

        /// <summary>
        /// True for code 300 or 400 under acceptance or delivery; availability never counts.
        /// </summary>
        [XmlIgnore]
        public bool IsUnknownError => (StatusType == 1 ||
                                       StatusType == 3) &&
                                       (StatusCode == 300 || StatusCode == 400);

        /// <summary>
        /// Codes that call for a restart: acceptance 401, 402 and 404-408; delivery 300, 400-402,
        /// 404, 406-408 and 426. Availability and unknown types never do.
        /// </summary>
        public bool IsErrorRequireRestart
        {
            get
            {
                if (StatusType == 1)
                {
                    switch (StatusCode)
                    {
                        case 401:
                        case 402:
                        case 404:
                        case 405:
                        case 406:
                        case 407:
                        case 408:
                            return true;
                    }
                }
                else if (StatusType == 3)
                {
                    switch (StatusCode)
                    {
                        case 300:
                        case 400:
                        case 401:
                        case 402:
                        case 407:
                        case 404:
                        case 406:
                        case 408:
                        case 426:
                            return true;
                    }
                }

                return false;
            }
        }

        [XmlIgnore]
        public string Desc
        {
            get
            {
                var desc = ResponseStatusCodeDescription.Instance.GetErrorDescription(StatusType, StatusCode);
                // Generic texts (a default or "Unknown error") mean the lookup found nothing
                // specific, so the server Text is preferred when non-empty; e.g. type 1 code 1200
                // returns Text, or "Error of acceptance" when Text is empty.
                if (desc == "Unknown error" || desc == "Error of acceptance" || desc == "Error of availability" ||
                    desc == "Error of delivery")
                {
                    return !string.IsNullOrEmpty(Text) ? Text : desc;
                }

                return desc;
            }
        }

        public string ContentXml { get; set; }
    }
}
