/*
 * Appends timestamped text lines to files under LogDirectory and rotates a file once it grows past
 * MaxFileSize. AddLog builds the path through getLogDirectory, which creates the directory if
 * needed. Then, under lockObj, it archives an oversized file and appends one line. Because lockObj
 * belongs to the instance, writes are serialized only among callers that share this FileLogger.
 * Failures come back as a false return rather than an exception.
 */
using System;
using System.IO;

namespace Seldelor.Utilities.Logger
{
    public class FileLogger : IFileLogger
    {
        /// <summary>
        /// The only constructor overwrites this default with its argument.
        /// </summary>
        public string LogDirectory { get; set; } = AppDomain.CurrentDomain.BaseDirectory + "Log\\";
        public string LogFileName { get; set; } = "Logs.txt";

        private readonly object lockObj = new object();

        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes; FileIsToLarge uses strict greater-than, so a file
        /// of exactly this size is not archived.
        /// </summary>
        private int maxFileSize = 10 * 1024 * 1024; //maximum file size of 10 MB

        public FileLogger(string logDirectory)
        {
            LogDirectory = logDirectory;
        }

        /// <summary>
        /// Read on every AddLog call, so a log directory deleted while the program runs is
        /// recreated before the next write.
        /// </summary>
        private string getLogDirectory
        {
            get
            {
                if (!Directory.Exists(LogDirectory))
                {
                    Directory.CreateDirectory(LogDirectory);
                }

                return LogDirectory;
            }
        }

        /// <summary>
        /// Maximum file size before it's reset
        /// </summary>
        public int MaxFileSize
        {
            get { return maxFileSize; }
            set { maxFileSize = value; }
        }

        private bool FileIsToLarge(long fileSize)
        {
            return fileSize > MaxFileSize;
        }

        /// <summary>
        /// Add log
        /// </summary>
        /// <param name="text"></param>
        /// <param name="filename"></param>
        /// <param name="CreateFileIfNotExist"></param>
        /// <returns></returns>
        public bool AddLog(string text, string filename, bool CreateFileIfNotExist = true)
        {
            // Any exception, including from directory creation or the write, returns false. The
            // size check runs before the write, so a file can pass MaxFileSize by the last line
            // appended. When the file is missing and CreateFileIfNotExist is false, nothing is
            // written but true is still returned.
            try
            {
                FileInfo file = new FileInfo(Path.Combine(this.getLogDirectory, filename));
                lock (lockObj)
                {
                    if (file.Exists && FileIsToLarge(file.Length))
                    {
                        ArchiveLogFile(file);
                    }
                    if (file.Exists || CreateFileIfNotExist)
                    {
                        using (StreamWriter sw = File.AppendText(file.FullName))
                        {
                            // Each line is the local time as dd.MM.yyyy HH:mm:ss.fff, one space,
                            // then the text.
                            sw.WriteLine(DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss.fff") + " " + text);
                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Renames the file to its name plus .old, deleting an earlier .old first, so only one
        /// archived copy is kept; log.txt becomes log.txt.old. Errors are swallowed, and AddLog
        /// then keeps appending to the oversized file.
        /// </summary>
        private static void ArchiveLogFile(FileInfo file)
        {
            try
            {
                string renameFilename = file.FullName + ".old";

                if (File.Exists(renameFilename))
                {
                    File.Delete(renameFilename);
                }

                File.Move(file.FullName, renameFilename);
            }
            catch (Exception)
            {

            }
        }
    }
}
