/*
 * Contract for writing text to log files, with a settable directory, file name and maximum file
 * size.
 */
using System;

namespace Seldelor.Utilities.Logger
{
    public interface IFileLogger
    {
        String LogDirectory { get; set; }

        String LogFileName { get; set; }

        Int32 MaxFileSize { get; set; }

        Boolean AddLog(String text, String filename, Boolean CreateFileIfNotExist = true);
    }
}
