namespace IntegrationsCommunication.FTP
{
	/// <summary>
	/// Represents the details of an element returned by the list method of the FTPClient
	/// </summary>
	public interface IFTPElementListDetails
	{		
		/// <summary>
		/// Name and IsDirectory are the only details FTPResultInfo copies onto each listed element.
		/// </summary>
		string Name { get; set; }
		bool IsDirectory { get; set; }
	}
}
