using IntegrationsCommunication.FTP.Elements;
using IntegrationsCommunication.FTP.Elements.Details;
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace IntegrationsCommunication.FTP.Parsers
{
    /// <summary>
    /// Parses one Unix-style LIST line using a caller-supplied regex whose groups 1 to 11 must
    /// follow the layout of FTPElement.m_FtpListingRegex.
    /// </summary>
    public class UnixFTPListDetailsParser : IFTPListDetailsParser
    {
		private Regex RegexPattern;
		/// <summary>
		/// Gets or sets a pattern for parsing the data
		/// </summary>
		public string Pattern { get; set; }
		/// <summary>
		/// Gets or sets time format for parsing time from a particular unix based ftp server
		/// </summary>
		public string TimeFormat { get; set; }
		public EventHandler<FTPClientException> OnParseError { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pattern">The pattern for parsing the time value from a particular unix based ftp server</param>
		/// <param name="timeformat">The format time value for DateTime.TryParseExact</param>
		public UnixFTPListDetailsParser(string pattern, string timeformat)
		{
			this.Pattern = pattern;
			this.TimeFormat = timeformat;
			// The regex is built once from the constructor pattern; setting Pattern later does not
			// rebuild it.
			this.RegexPattern = new Regex(Pattern);
		}
        
		/// <summary>
		/// Method for trying to parse a string that containes details about an item from ftp server
		/// </summary>
		/// <param name="data">Full string line that containes information</param>
		/// <param name="details">IFTPElementListDetaisl deatils received</param>
		/// <returns></returns>
		public bool TryParse(string data, out IFTPElementListDetails details)
		{
			var res = false;
			details = new UnixFTPDetails();
			try
			{
				MatchCollection m = RegexPattern.Matches(data);
				// A blank or whitespace-only line that does not match still returns false, with
				// details left as an empty UnixFTPDetails rather than null.
				if (m.Count == 0 && data.Trim(new char[] { '\r','\n', '\t', ' ' }).Length != 0)
				{
					details = null;
					return false;
				}
				// If the pattern matches more than once, each match overwrites the same details,
				// so the last one wins.
				foreach (Match match in m)
				{
					// Group 1 must be non-empty, otherwise indexing [0] throws and the line is
					// reported through OnParseError.
					char directoryset = match.Groups[1].Value.ToLowerInvariant()[0];
					
					(details as UnixFTPDetails).IsDirectory = directoryset == 'd';
					(details as UnixFTPDetails).Permissions = match.Groups[2].Value.ToCharArray();
					int inodes;
					(details as UnixFTPDetails).NrOfInodes = (int.TryParse(match.Groups[3].Value, out inodes) ? inodes : 1);
					(details as UnixFTPDetails).User = (match.Groups[4].Success) ? match.Groups[4].Value : null;
					(details as UnixFTPDetails).Group = (match.Groups[5].Success) ? match.Groups[5].Value : null;
					long size;
					// A size that does not parse leaves FileSize at 0.
					long.TryParse(match.Groups[6].Value, out size);
					(details as UnixFTPDetails).FileSize = size;
					var date = match.Groups[7].Value;
					var month = match.Groups[8].Value.PadLeft(2, '0');
					// Listings show a time instead of a year for recent files, so the current year
					// is assumed. Near a year change this can date a file in the future.
					var year = (match.Groups[9].Success) ? match.Groups[9].Value : DateTime.Now.Year.ToString(CultureInfo.InvariantCulture);
					// Pads "9:05" to "09:05" to fit HH:mm; a line with a year but no time gets
					// midnight.
					var time = (match.Groups[10].Success) ? match.Groups[10].Value.PadLeft(5, '0') : "00:00";

					DateTime lastmodified;

					// The four parts are joined with spaces, e.g. "Mar 05 2023 09:05", so
					// TimeFormat must use the same order, such as "MMM dd yyyy HH:mm".
					if (!DateTime.TryParseExact(date
						+ " " + month
						+ " " + year
						+ " " + time, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastmodified))
					{
						// DateTime.MinValue marks a date that could not be parsed.
						lastmodified = DateTime.MinValue;
					}
					(details as UnixFTPDetails).LastModifiedDate = lastmodified;

					(details as UnixFTPDetails).Name = match.Groups[11].Value;

					res = true;                                    
				}
				return res;
			}
			catch (Exception ex)
			{
				if (OnParseError != null)
				{
					OnParseError(this, new FTPClientException("LIST", ex));
				}
				res = false;
				details = null;
			}
			return res;
		}
	}
}
