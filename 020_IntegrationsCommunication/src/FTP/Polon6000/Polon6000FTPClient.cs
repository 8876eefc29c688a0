/*
 * Specializes FTPClient, but each override shown only delegates to the base class. Requests, error
 * handling, downloads and listings therefore behave exactly as in FTPClient.
 */
using IntegrationsCommunication.FTP.Response;
using System;
using System.Net;

namespace IntegrationsCommunication.FTP.Polon6000
{
	/// <summary>
	/// Polon6000 FTPClient class
	/// </summary>
	public class Polon6000FTPClient : FTPClient
    {
		/// <summary>
		/// Constructor
		/// </summary>
		public Polon6000FTPClient()
		{
			;
		}

		/// <summary>
		/// The base handler is empty, so errors routed here are ignored unless a further subclass
		/// overrides this.
		/// </summary>
		protected override void OnErrorEvent(object sender, FTPClientException e)
		{
			base.OnErrorEvent(sender, e);
		}

		protected override FtpWebRequest GetRequest(Uri uri, NetworkCredential credential, string method)
		{
			return base.GetRequest(uri, credential, method);
		}

		public override FTPResponse DownloadFile(Uri uri, NetworkCredential credential, string pathToSave, int timeout = 10000)
		{
			return base.DownloadFile(uri, credential, pathToSave, timeout);			
		}

		public override FTPResponse GetFileList(Uri uri, NetworkCredential credential, int timeout = 10000)
		{
			return base.GetFileList(uri, credential, timeout);
		}
	}
}
