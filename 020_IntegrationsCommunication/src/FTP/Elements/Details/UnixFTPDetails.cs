using System;

namespace IntegrationsCommunication.FTP.Elements.Details
{
    /// <summary>
    /// Listing details filled by UnixFTPListDetailsParser; LastModifiedDate is DateTime.MinValue
    /// when the date could not be parsed.
    /// </summary>
    public class UnixFTPDetails : IFTPElementListDetails
    {
		public string Name { get; set; }
		public bool IsDirectory { get; set; }
		/// <summary>
		/// char[] -> 'rwx'
		///          'd' is a special value for directories
        /// Permissions are split into three groups: user, group, and other (in order)
        /// Each group has three possible permissions: [readable, writable, executable]
        /// The order of each individual permission must also appear in the order [readable, writable, executable]
		/// </summary>
		public char[] Permissions { get; set; }
		/// <summary>
		/// int number of inodes used to represent the file
		/// </summary>
		public int NrOfInodes { get; set; }
		/// <summary>
		/// string Unix username for the FTP server
		/// </summary>
		public string User { get; set; }
		/// <summary>
		/// string Unix group for the FTP server
		/// </summary>
		public string Group { get; set; }
		/// <summary>
		/// long size of the file in bytes
		/// </summary>
		public long FileSize { get; set; }
		/// <summary>
		/// DateTime last modified date for the file
		/// </summary>
		public DateTime LastModifiedDate { get; set; }
    }
}
