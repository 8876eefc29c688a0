using IntegrationsCommunication.FTP.Elements;
using IntegrationsCommunication.FTP.Parsers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace IntegrationsCommunication.FTP.Response
{
    /// <summary>
    /// Wraps one FtpWebRequest; each operation method calls GetResponse, so an instance is meant
    /// for a single operation. Results go to Data and failures to HasError and ErrorMessage.
    /// </summary>
    public class FTPResponse
    {
		/// <summary>
		/// Buffer size for reading from Stream
		/// </summary>
		public static int BufferSize = 2048;

		/// <summary>
		/// Used to cuntanst the method name
		/// </summary>
		private string method = "";

		/// <summary>
		/// contains information about what happend if an error occured
		/// </summary>
		private string errorMessage = "";

		/// <summary>
		/// contains the information about the error
		/// </summary>
		private bool hasError;
		public bool HasError
		{
			get { return hasError; }
			private set { hasError = value; }
		}

		/// <summary>
		///  registers the request from the FTPClient
		/// </summary>
		private FtpWebRequest Request;

		/// <summary>
		/// contains the responce of the server for the resoucre from the request
		/// </summary>
		private FtpWebResponse Response;

		/// <summary>
		/// Gets the ftp method name
		/// </summary>
		public string Method
		{
			get { return method; }
			private set { method = value; }
		}

		public EventHandler<FTPClientException> ErrorEvent;

		/// <summary>
		/// Gets or sets the return data
		/// </summary>
		public object Data
		{
			get;
			set;
		}

		public string ErrorMessage
		{
			get { return errorMessage; }
			private set { errorMessage = value; }
		}

		/// <summary>
		/// response constructor that accepts a Request object
		/// </summary>
		/// <param name="request"></param>
		public FTPResponse(FtpWebRequest request)
		{
			try
			{
				if (request != null)
				{
					HasError = false;
					Request = request;
					Method = request.Method;
				}
				else
				{
					HasError = true;
					// The message is looked up through the translation dictionary by its English
					// text, so the key must stay unchanged.
					ErrorMessage = Translation.dictionary.Instance["Request is empty"];
				}
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);
				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex, Request.RequestUri));
					}
				}
			}
		}

		/// <summary>
		/// Make the GetResponse to the ftp server
		/// </summary>
		private void MakeResponse()
		{
			// GetResponse throws WebException for FTP error replies, so in practice failures reach
			// the callers' catch blocks, not ValidateResponse.
			Response = (FtpWebResponse)Request.GetResponse();
			// HasError is true when the response is missing or has a status of 400 or more.
			HasError = ValidateResponse();
		}

		/// <summary>
		/// Get the last modified date time of an element from the ftp server and save in ResponseData
		/// </summary>
		internal void GetFileDateTime()
		{
			try
			{
				MakeResponse();
				if (!HasError)
				{
					// On success Data holds the DateTime itself, not the FTPResultInfo wrapper.
					var returnInfo = new FTPResultInfo(Response.ResponseUri)
					{
						Method = FTPMethod.GetDateTime,
						ResultData = Response.LastModified
					};
					Data = returnInfo.ResultData;
				}						
				else
				{
					// On failure Data holds an FTPResultInfo carrying the status text as its
					// Error.
					var returnInfo = new FTPResultInfo(Response.ResponseUri)
					{
						Method = FTPMethod.GetDateTime,
						HasError = true,
					};
					ErrorMessage = Response.StatusDescription;
					returnInfo.Error = new Exception(Response.StatusDescription);
					Data = returnInfo;
				}
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);
				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex, Request.RequestUri));
					}
				}
			}
		}
		
		/// <summary>
		/// Get detail info about a directory from a ftp server
		/// </summary>
		internal void GetListDetails(IList<IFTPListDetailsParser> parsers)
		{
			try
			{
				MakeResponse();
				// The response stream is disposed when listing ends, so it cannot be read again
				// afterwards.
				using (var s = Response.GetResponseStream())
				{
					var data = new FTPResultInfo(s, Response.ResponseUri)
					{
						Method = FTPMethod.GetListDetails,
						Parsers = parsers
					};
					data.Execute();
					// A read or parse failure leaves Data null and does not raise ErrorEvent; only
					// thrown exceptions do.
					if (data.HasError)
					{
						HasError = data.HasError;
						ErrorMessage = GetInnerExceptionMessage(data.Error);
						Data = null;
						return;
					}
					Data = data.ResultData;
				}
									
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);

				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex, Request.RequestUri));
					}
				}
			}
		}

		/// <summary>
		/// Get a list of files and directories from a ftp server
		/// </summary>
		internal void GetListDetails()
		{
			try
			{
				MakeResponse();
				using (var s = Response.GetResponseStream())
				{
					var data = new FTPResultInfo(s, Response.ResponseUri)
					{
						Method = FTPMethod.GetListDetails
					};
					data.Execute();
					if (data.HasError)
					{
						HasError = data.HasError;
						ErrorMessage = GetInnerExceptionMessage(data.Error);
						Data = null;
						return;
					}
					Data = data.ResultData;
				}						
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);

				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex, Request.RequestUri));
					}
				}
			}
		}

		/// <summary>
		/// Validates the response and stores its status description if it reports an error
		/// </summary>
		/// <returns>true if the response is missing or has an error status, otherwise false</returns>
		private bool ValidateResponse()
		{
			// FTP reply codes 4xx and 5xx are failures; 1xx to 3xx count as success.
			bool ret = false;

			if (Response == null)
			{
				ret = true;
			}
			else if ((int)Response.StatusCode >= 400)
			{
				ret = true;
				ErrorMessage = Response.StatusDescription;
			}
			return ret;
		}

		/// <summary>
		/// Extracts all Messages from Inner Excepitons
		/// </summary>
		/// <param name="exc"></param>
		/// <returns></returns>
		private string GetInnerExceptionMessage(Exception exc)
		{
			// Messages are joined outermost first, e.g. "Outer \r\nInner". A null argument throws
			// here.
			string innerMsg = exc.Message + " ";
			Exception loopExc = exc;
			while (loopExc.InnerException != null)
			{
				innerMsg += Environment.NewLine + loopExc.InnerException.Message;
				loopExc = loopExc.InnerException;
			}
			return innerMsg;
		}

		/// <summary>
		/// Get content of a directory from ftp server
		/// </summary>
		public void GetList()
		{
			try
			{
				MakeResponse();
				using (var s = Response.GetResponseStream())
				{
					var data = new FTPResultInfo(s, Response.ResponseUri)
					{
						Method = FTPMethod.GetList
					};
					data.Execute();
					if (data.HasError)
					{
						HasError = data.HasError;
						ErrorMessage = GetInnerExceptionMessage(data.Error);
						Data = null;
						return;
					}
					Data = data.ResultData;
				}				
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);
				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method,ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method,ex, Request.RequestUri));
					}
				}
			}
		}

		/// <summary>
		/// Delete a resorce from a ftp server
		/// </summary>
		public void Delete()
		{
			try
			{
				MakeResponse();
				if (!HasError)
				{                    
					var returnInfo= new FTPResultInfo(Response.ResponseUri)
					{
						Method = FTPMethod.Delete
					};
					Data = returnInfo;
				}
				else
				{
					var returnInfo = new FTPResultInfo(Response.ResponseUri)
					{
						Method = FTPMethod.Delete,
						HasError = true,
					};
					ErrorMessage = Response.StatusDescription;
					returnInfo.Error = new Exception(Response.StatusDescription);
					Data = returnInfo;
				}
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);
				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex, Request.RequestUri));
					}
				}
			}
		}

		/// <summary>
		/// Rename a resorce from a ftp server
		/// </summary>
		/// <param name="name"></param>
		public void Rename(string name)
		{
			try
			{
				// RenameTo must be set before GetResponse, which sends the command.
				Request.RenameTo = name;
				Request.UseBinary = true;

				MakeResponse();
				if (!HasError)
				{
					var returnInfo = new FTPResultInfo(Response.ResponseUri)
					{
						Method = FTPMethod.Rename
					};
					Data = returnInfo;
				}
				else
				{
					var returnInfo = new FTPResultInfo(Response.ResponseUri)
					{
						Method = FTPMethod.Rename,
						HasError = true,
					};
					ErrorMessage = Response.StatusDescription;
					returnInfo.Error = new Exception(Response.StatusDescription);
					Data = returnInfo;
				}
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);
				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method,ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex, Request.RequestUri));
					}
				}
			}
		}
		
		/// <summary>
		/// Upload a file to a ftp server
		/// </summary>
		/// <param name="pathToSave"></param>
		/// <returns></returns>
		public void UploadFile(string pathToSave)
		{
			try
			{
					using (var reqs = Request.GetRequestStream())
					{                        
						var data = new FTPResultInfo(reqs, Request.RequestUri)
						{
							ElementPath = pathToSave,
							Method = FTPMethod.Upload
						};
						data.Execute();
						if (data.HasError)
						{
							HasError = data.HasError;
							ErrorMessage = GetInnerExceptionMessage(data.Error);
							Data = null;
							return;
						}
						// Data holds the FTPResultInfo, whose ResultData is true after a complete
						// transfer.
						Data = data;
					}
				MakeResponse();
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);

				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex, Request.RequestUri));
					}
				}
			}
		}

		/// <summary>
		/// Download a file form a ftp server
		/// </summary>
		/// <param name="pathToSave"></param>
		/// <returns></returns>
		public void DownloadFile(string pathToSave)
		{
			try
			{                
				MakeResponse();
				// If the status check fails here, Data stays null and no file is written.
				if (!HasError)
				{
					using (var resps = Response.GetResponseStream())
					{
						var data = new FTPResultInfo(resps,Response.ResponseUri)
						{
							ElementPath = pathToSave,
							Method = FTPMethod.Download
						};
						data.Execute();
						if (data.HasError)
						{							
							HasError = data.HasError;
							ErrorMessage = GetInnerExceptionMessage(data.Error);
							Data = null;
							return;
						}
						// Data holds the FTPResultInfo, whose ResultData is true only after the
						// whole stream was copied.
						Data = data;
					}
				}
			}
			catch (Exception ex)
			{
				HasError = true;
				ErrorMessage = GetInnerExceptionMessage(ex);

				if (Request == null)
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex));
					}
				}
				else
				{
					if (ErrorEvent != null)
					{
						ErrorEvent(this, new FTPClientException(Method, ex, Request.RequestUri));
					}
				}
			}		
		}		
	}
}
