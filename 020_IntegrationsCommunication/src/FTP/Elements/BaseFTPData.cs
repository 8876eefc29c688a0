/*
 * Holds the stream, resource URI and outcome of one FTP data exchange. Execute reads the whole
 * stream as text into FullDataString and reports failure through HasError and Error rather than
 * throwing, so callers must inspect those after each call. Derived types override Execute to act
 * on the same Stream.
 */
using IntegrationsCommunication.FTP.Parsers;
using System;
using System.IO;

namespace IntegrationsCommunication.FTP.Elements
{
    public class BaseFTPData : IFTPData
    {
        public Stream Stream;

        /// <summary>
        /// FTPMethod -  The FTP method that was after request
        /// </summary>
        public FTPMethod Method { get; set; }

        public bool StreamCanRead { get { return Stream != null && Stream.CanRead; } }
        public bool StreamCanWrite { get { return Stream != null && Stream.CanWrite; } }

        /// <summary>
        /// string - the full string data response of RetrCommand
        /// </summary>
        public string FullDataString { get; set; }
        /// <summary>
        /// RootUri - the uri of the requested ftp resource
        /// </summary>
        public Uri RootUri { get; set; }
        public bool HasError { get; set; }
        public Exception Error { get; set; }

        public BaseFTPData(Uri uri) { RootUri = uri; }

        public BaseFTPData(Stream s, Uri uri)
        {
            Stream = s;
            RootUri = uri;
        }

        public virtual void Execute()
        {
            try
            {
                if (StreamCanRead)
                {
                    // The reader is left undisposed, so Stream is not closed here and its owner
                    // must close it.
                    var readerstream = new StreamReader(Stream);
                    FullDataString = readerstream.ReadToEnd();
                }
                else
                {
                    throw new Exception("Can't read bytes from stream");
                }
                // This is cleared on every successful run, so a repeated Execute reflects only its
                // latest attempt.
                HasError = false;
            }
            catch (Exception ex)
            {
                HasError = true;
                Error = ex;
            }
        }
    }
}
