/*
 * Contract for parsing a data string into IFTPElementListDetails through TryParse's out parameter,
 * with a Pattern setting and an OnParseError handler.
 */
using System;

namespace IntegrationsCommunication.FTP.Parsers
{
    public interface IFTPListDetailsParser
    {
        string Pattern { get; set; }

        EventHandler<FTPClientException> OnParseError { get; set; }

        bool TryParse(string data, out IFTPElementListDetails details);
    }
}
