using System;

namespace CalreVan.Interfaces
{
    /// <summary>
    /// One top-level OAP message, an OAP-request or an OAP-response.
    /// </summary>
    public interface IOAPXMLPackage : IOAPContentXML
    {
        string RequestId { get; set; }
        OAPMessageAction Action { get; set; }
        OAPMessageSource Source { get; set; }
        DateTime GeneratedDate { get; set; }
        OAPBodyBase Body { get; set; }
        Response.ResponseStatus ResponseStatus { get; set; }
    }
}
