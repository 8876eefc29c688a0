using IntegrationsCommunication.FTP.Parsers;
using IntegrationsCommunication.FTP.Response;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace IntegrationsCommunication.FTP
{
    /// <summary>
	/// FTPClient class
	/// </summary>
    public class FTPClient
    {
		/// <summary>
		/// Public field rather than an event, so callers can assign or clear it directly; each
		/// request copies the delegate at the moment it is made, so later changes do not reach
		/// responses already created.
		/// </summary>
		public EventHandler<FTPClientException> ErrorEvent;

		/// <summary>
		/// Gets or sets list details parsers for List Method
		/// </summary>
		public List<IFTPListDetailsParser> ListDetailsParsers { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public FTPClient()
		{
			// The field is always null at this point, so the default no-op handler is always
			// attached and ErrorEvent is never null unless a caller clears it.
			if (ErrorEvent == null)
			{
				ErrorEvent += OnErrorEvent;
			}
			ListDetailsParsers = new List<IFTPListDetailsParser>();
		}

		/// <summary>
		/// Adds parser to ListDetailsParsers for list method
		/// </summary>
		/// <param name="parser">IFTPListDetailsParser</param>
		public void AddParser(IFTPListDetailsParser parser)
		{
			if (ListDetailsParsers == null)
			{
				ListDetailsParsers = new List<IFTPListDetailsParser>();
			}

			// Duplicate instances are ignored, so a parser is never run twice for the same listing
			// line.
			if (!ListDetailsParsers.Contains(parser))
			{
				// Only parsers with no error handler get this client's handler; a parser that
				// already reports elsewhere is left alone.
				if (parser.OnParseError == null)
				{
					parser.OnParseError += OnErrorEvent;
				}

				ListDetailsParsers.Add(parser);
			}
		}

		/// <summary>
		/// Removes parser from ListDetailsParsers for list method
		/// </summary>
		/// <param name="parser">IFTPListDetailsParser</param>
		public void RemoveParser(IFTPListDetailsParser parser)
		{
			if (ListDetailsParsers != null)
			{
				// Removing a handler that was never attached is harmless for delegates, so this
				// also runs for parsers that kept their own handler.
				if (parser.OnParseError != null)
				{
					parser.OnParseError -= OnErrorEvent;
				}

				ListDetailsParsers.Remove(parser);
			}
		}

		/// <summary>
		/// OnErrorEvent method
		/// Default method that is subscribed to the ErrorEvent and should be override if the event is not subscribed again
		/// </summary>
		/// <param name="sender"> the sender of the error </param>
		/// <param name="e"> the FTPClientException with error details </param>
		protected virtual void OnErrorEvent(object sender, FTPClientException e)
		{
			// Intentionally empty; derived clients override it to observe errors without replacing
			// ErrorEvent.
			;
		}

		/// <summary>
		/// Make update requests to retrieve the date time of last modification of an element from a ftp server
		/// </summary>
		/// <param name="uri">The ftp protocol path</param>        
		/// <param name="credential">the credentials for the ftp server</param>
		/// <param name="timeout">The timeout of the request in milliseconds - default:10000</param>
		/// <returns></returns>
		public virtual FTPResponse GetFileDateTime(Uri uri, NetworkCredential credential, int timeout = 10000)
		{
			// GetRequest returns null for non-ftp schemes or when creation fails; FTPResponse then
			// records "Request is empty" instead of throwing.
			var request = GetRequest(uri, credential, WebRequestMethods.Ftp.GetDateTimestamp);

			if (request != null) { request.Timeout = timeout; }

			// The handler is assigned after construction, so a failure inside the FTPResponse
			// constructor cannot raise ErrorEvent.
			var response = new FTPResponse(request)
			{
				ErrorEvent=this.ErrorEvent
			};
			response.GetFileDateTime();
			return response;
		}

		/// <summary>
		/// Get details of an element from ftp server
		/// </summary>
		/// <param name="uri">The ftp protocol path.</param>
		/// <param name="credential">The credential for the server</param>
		/// <param name="useParser"></param>        
		/// <returns></returns>
		public virtual FTPResponse GetFileListDetails(Uri uri, NetworkCredential credential, bool useParser = false, int timeout = 10000)
		{
			var request = GetRequest(uri, credential, WebRequestMethods.Ftp.ListDirectoryDetails);

			if (request != null) { request.Timeout = timeout; }

			FTPResponse response = new FTPResponse(request);
			response.ErrorEvent = this.ErrorEvent;
			// With useParser false the listing lines are kept raw as names and ListDetailsParsers
			// is ignored.
			if (useParser)
			{
				// Parsers are tried in list order and the first one that succeeds wins for each
				// line.
				response.GetListDetails(ListDetailsParsers);
			}
			else
			{
				response.GetListDetails();
			}
			return response;
		}

		/// <summary>
		/// Get names of a directory from a ftp server
		/// </summary>
		/// <param name="uri">The ftp protocol path.</param>
		/// <param name="credential">The credential for the server</param>
		/// <param name="timeout">The timeout of the request in milliseconds - default:10000</param>
		/// <returns></returns>
		public virtual FTPResponse GetFileList(Uri uri, NetworkCredential credential, int timeout = 10000)
		{
			var request = GetRequest(uri, credential, WebRequestMethods.Ftp.ListDirectory);

			if (request != null) { request.Timeout = timeout; }

			var response = new FTPResponse(request)
			{
				ErrorEvent = this.ErrorEvent
			};
			response.GetList();
			return response;
		}

		/// <summary>
		/// Upload a file to a ftp server
		/// </summary>
		/// <param name="uri">The ftp protocol path. (contains the path where to upload the file)</param>
		/// <param name="credential">The credential for the server</param>
		/// <param name="pathFile">Local path to a file</param>
		/// <param name="timeout">The timeout of the request in milliseconds - default:10000</param>
		/// <returns></returns>
		public virtual FTPResponse UploadFile(Uri uri, NetworkCredential credential, string pathFile, int timeout = 10000)
		{
			var request = GetRequest(uri, credential, WebRequestMethods.Ftp.UploadFile);

			if (request != null) { request.Timeout = timeout; }

			var response = new FTPResponse(request)
			{
				ErrorEvent = this.ErrorEvent
			};
			response.UploadFile(pathFile);
			return response;
		}

		/// <summary>
		/// Rename an element from a ftp server
		/// </summary>
		/// <param name="uri">The ftp protocol path. (contains the path to the element that needs to be renamed)</param>
		/// <param name="credential">The credential for the server</param>
		/// <param name="name">The name of the element to use with rename. Not the entire path just the name.</param>
		/// <param name="timeout">The timeout of the request in milliseconds - default:10000</param>
		/// <returns></returns>
		public virtual FTPResponse Rename(Uri uri, NetworkCredential credential, string name, int timeout =10000)
		{
			var request = GetRequest(uri, credential, WebRequestMethods.Ftp.Rename);

			if (request != null) { request.Timeout = timeout; }

			var response = new FTPResponse(request)
			{
				ErrorEvent = this.ErrorEvent
			};
			response.Rename(name);
			return response;
		}

		/// <summary>
		/// Delete an element from a ftp server
		/// </summary>
		/// <param name="uri">The ftp protocol path. (contains the path to the element)</param>
		/// <param name="credential">The credential for the server</param>
		/// <param name="timeout">The timeout of the request in milliseconds - default:10000</param>
		/// <returns></returns>
		public virtual FTPResponse Delete(Uri uri, NetworkCredential credential, int timeout =10000)
		{
			var request = GetRequest(uri, credential, WebRequestMethods.Ftp.DeleteFile);

			if (request != null) { request.Timeout = timeout; }

			var response = new FTPResponse(request)
			{
				ErrorEvent = this.ErrorEvent
			};
			response.Delete();
			return response;
		}

		/// <summary>
		/// Download a file from a ftp server
		/// </summary>
		/// <param name="uri">The ftp protocol path. (contains the path of the element on the ftp)</param>
		/// <param name="credential">The credential for the server</param>
		/// <param name="pathToSave">Local path to save the cwontent</param>
		/// <param name="timeout">The timeout of the request in milliseconds - default:10000</param>
		/// <returns></returns>
		public virtual FTPResponse DownloadFile(Uri uri, NetworkCredential credential, string pathToSave, int timeout = 10000)
		{
			var request = GetRequest(uri, credential, WebRequestMethods.Ftp.DownloadFile);

			if (request != null) { request.Timeout = timeout; }

			FTPResponse response = new FTPResponse(request)
			{
				ErrorEvent = this.ErrorEvent
			};
			// On failure the partly written local file or directory at pathToSave is deleted.
			response.DownloadFile(pathToSave);
			return response;
		}		

		/// <summary>
		/// Method for creating the WebRequest
		/// </summary>
		/// <param name="uri">The ftp protocol path to the resource</param>
		/// <param name="credential">The credential for the server</param>
		/// <param name="method">The ftp method for the request</param>
		/// <returns></returns>
		protected virtual FtpWebRequest GetRequest(Uri uri, NetworkCredential credential, string method)
		{
			FtpWebRequest request = null;

			try
			{
				// Only the plain ftp scheme is accepted; any other scheme yields null without
				// raising ErrorEvent.
				if (uri.Scheme != Uri.UriSchemeFtp)
				{
					return null;
				}

				request = (FtpWebRequest)WebRequest.Create(uri);                
				request.Method = method;
				// KeepAlive lets later requests reuse the control connection instead of logging in
				// again each time.
				request.KeepAlive = true;
				// Binary mode keeps downloaded and uploaded bytes unchanged, with no line-ending
				// conversion.
				request.UseBinary = true;
				request.Credentials = credential;
			}
			catch (Exception ex)
			{
				// The RequestUri can only be reported when the request object was already created.
				if (request == null)
				{
					if (this.ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(method, ex));
					}
				}
				else
				{
					if (this.ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(method, ex, request.RequestUri));
					}
				}
			}
			return request;
		}

	}
}
