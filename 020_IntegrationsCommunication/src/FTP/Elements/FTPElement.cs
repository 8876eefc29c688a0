using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace IntegrationsCommunication.FTP.Elements
{
    public class FTPElement : BaseFTPData
    {

        /// <summary>
        /// Groups: 1 type, 2 permissions, 3 links, 4 user, 5 group, 6 size, 7 month, 8 day, 9 year,
        /// 10 time, 11 name. Year and time are each optional.
        /// </summary>
        protected static Regex m_FtpListingRegex =new Regex("^([d-])((?:[rwxt-]{3}){3})\\s+(\\d{1,})\\s+(\\w+)?\\s+(\\w+)?\\s+(\\d{1,})\\s+(\\w+)\\s+(\\d{1,2})\\s+(\\d{4})?(\\d{1,2}:\\d{2})?\\s+(.+?)\\s?$", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

        /// <summary>
        /// Matches the "date month year time" string built in UnixFTPListDetailsParser, e.g. "Mar
        /// 05 2023 09:05".
        /// </summary>
        protected static readonly string Timeformat = "MMM dd yyyy HH:mm";
        /// <summary>
        /// Name - the name parsed from the data that was retrived
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// IFTPElementListDetails - detail information about the element
        /// </summary>
        public IFTPElementListDetails Details { get; set; }

        /// <summary>
        /// IsFile - id true if it is a file, false if it is a directory
        /// </summary>
        public bool? IsFile { get; set; }

        public FTPElement(Uri uri) : base(uri) { }

        public FTPElement(Stream s, Uri uri) : base(s, uri) { }

        /// <summary>
        /// Method to see if the data contained information about a file or a directory
        /// </summary>
        public virtual void CheckIfFileOrDirectory()
        {
            // Any extension counts as a file and a name without one counts as a directory, so
            // extensionless files are classed as directories.
            if (Path.GetExtension(RootUri.AbsoluteUri + FullDataString) != String.Empty)
            {
                Name = FullDataString;
                IsFile = true;
            }
            else
            {
                Name = FullDataString;
                IsFile = false;
            }
        }

        public override void Execute()
        {
            try
            {
                if (StreamCanRead)
                {
                    var readerstream = new StreamReader(Stream);
                    FullDataString = readerstream.ReadToEnd();
                    CheckIfFileOrDirectory();
                }
                else
                {
                    throw new Exception("Can't read bytes from stream");
                }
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
