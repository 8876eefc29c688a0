using IntegrationsCommunication.FTP.Parsers;
using IntegrationsCommunication.FTP.Response;
using System;
using System.Collections.Generic;
using System.IO;

namespace IntegrationsCommunication.FTP.Elements
{
    public class FTPResultInfo : BaseFTPData
    {
        /// <summary>
        /// Shared by all listing methods; Execute called twice appends to the same list.
        /// </summary>
        private List<FTPElement> list = new List<FTPElement>();      

        private bool downloadCreatedFile;

		public IList<IFTPListDetailsParser> Parsers;

		public object ResultData { get; set; }
        /// <summary>
        /// Path to the element that needs to be Downloaded or Uploaded
        /// </summary>
        public string ElementPath { get; set; }

        public FTPResultInfo(Uri uri) : base(uri) { }
       
		public FTPResultInfo(Stream stream, Uri uri) : base(stream,uri) { }        

		/// <summary>
		/// Upload data to a ftp server from a local path.
		/// </summary>
		protected virtual void Upload()
        {            
            using (FileStream fs = File.OpenRead(ElementPath))
            {
                // BufferSize is read at each transfer, so changing the static value affects every
                // later transfer.
                var buffer = new byte[FTPResponse.BufferSize];
                var sendLen = 0;
                do
                {                    
                    sendLen = fs.Read(buffer, 0, FTPResponse.BufferSize);
                    // The final zero-length read writes nothing and ends the loop.
                    Stream.Write(buffer, 0, sendLen);
                } while (sendLen != 0);
            }
        }

		/// <summary>
		/// Executes the data for a particular FTPMethod
		/// </summary>
		public override void Execute()
        {
            try
            {
                if (Method == FTPMethod.Upload)
                {
                    // ResultData starts as false so that it shows false when the transfer throws
                    // partway.
                    ResultData = false;
                    if (StreamCanWrite)
                    {
                        Upload();
                        ResultData = true;
                    }
                    else
                    {
                        throw new Exception("Can't write bytes to stream");
                    }
                }
                else if (Method == FTPMethod.Download)
                {
                    ResultData = false;
                    downloadCreatedFile = false;
                    if (StreamCanRead)
                    {
                        Download();
						ResultData = true;
					}
                    else
                    {
                        throw new Exception("Can't download bytes from stream");
                    }
                }
                else if (Method == FTPMethod.GetList)
                {
                    if (StreamCanRead)
                    {
                        GetList();
                        ResultData = list;
                    }
                    else
                    {
                        throw new Exception("Can't read bytes from stream");
                    }
                }
                else if (Method == FTPMethod.GetListDetails)
                {
                    if (StreamCanRead)
                    {
                        GetListDetails();
                        ResultData = list;
                    }
                    else
                    {
                        throw new Exception("Can't read bytes from stream");
                    }
                }
				else if (Method == FTPMethod.GetDateTime)
				{
					if (StreamCanRead)
					{
						GetDateTime();
						// The lines are only consumed, so ResultData is the empty list.
						ResultData = list;
					}
					else
					{
						throw new Exception("Can't read bytes from stream");
					}
				}
				else
                {
                    throw new Exception("Unknown method");
                }
                HasError = false;
            }
            catch (Exception ex)
            {
                Error = ex;
                HasError = true;
                if (Method == FTPMethod.Download && downloadCreatedFile)
                {
                    // A failed download removes the partial file it created at ElementPath.
                    if (CheckIfDownloadedFileExist())
                    {
                        File.Delete(ElementPath);
                    }
                    if (CheckIfDownloadedDirectoryExist())
                    {
                        Directory.Delete(ElementPath, true);
                    }
                }
            }
        }

		private void GetDateTime()
		{
			StreamReader sr = new StreamReader(Stream);
			while (!sr.EndOfStream)
			{
				sr.ReadLine();
			}
		}

		/// <summary>
		/// Gets a list of directories and file in a directory from ftp server along with the details about those directories and files
		/// </summary>
		protected virtual void GetListDetails()
		{
			StreamReader sr = new StreamReader(Stream);

			while (!sr.EndOfStream)
			{
				var line = sr.ReadLine();
				var item = new FTPElement(RootUri);
				// The shared response stream is attached so that StreamCanRead stays meaningful on
				// each item.
				item.Stream = Stream;
				item.FullDataString = line;
				if (Parsers != null)
				{
					foreach (var parser in Parsers)
					{
						if (parser.TryParse(item.FullDataString, out IFTPElementListDetails details))
						{
							item.Details = details;
							item.IsFile = !details.IsDirectory;
							item.Name = details.Name;
							break;
						}
						else
						{
							// The raw line stays the name until some parser succeeds.
							item.Name = item.FullDataString;
						}
					}
				}
				else
				{
					item.Name = item.FullDataString;
				}
				list.Add(item);
			}
		}

		/// <summary>
		/// Method for checking if the file from ftp server was downloaded in the specified local path
		/// </summary>
		/// <returns>true if the downloaded file exists, if not false</returns>
		protected virtual bool CheckIfDownloadedFileExist()
        {            
            if (File.Exists(ElementPath))
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Method for checking if the directory from ftp server was downloaded in the specified local path
		/// </summary>
		/// <returns>true if the downloaded directory exists, if not false</returns>
		protected virtual bool CheckIfDownloadedDirectoryExist()
        {            
            if (Directory.Exists(ElementPath))
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Gets a list of directories and file in a directory from ftp server
		/// </summary>
		protected virtual void GetList()
		{
			StreamReader sr = new StreamReader(Stream);
			while (!sr.EndOfStream)
			{
				var line = sr.ReadLine();
				var item = new FTPElement(RootUri);
				item.FullDataString = line;
				// Names without an extension are classed as directories here.
				item.CheckIfFileOrDirectory();                
				list.Add(item);
			}
		}

		/// <summary>
		/// Download data from ftp server and save it on local path
		/// </summary>
		protected virtual void Download()
        {
            string directoryName = Path.GetDirectoryName(ElementPath);
            if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            // An existing local file is replaced rather than appended to.
            if (File.Exists(ElementPath))
            {
                File.Delete(ElementPath);
            }

            using (Stream reader = File.Create(ElementPath))
            {
                downloadCreatedFile = true;
                var buffer = new byte[FTPResponse.BufferSize];
                int length;
                while ((length = Stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    reader.Write(buffer, 0, length);
                }
            }
        }
    }
}
