/*
 * Appends timestamped messages tagged "[Update]" to a text file, which is log.txt in the current
 * working directory unless another path is given.
 */
using System;
using System.IO;

namespace Update
{
    class Logger
    {
        string _path;

        public Logger() : this(Directory.GetCurrentDirectory() + "\\log.txt") { }
        public Logger(string path)
        {
            _path = path;
        }

        public void Log(string message)
        {
            // Each call opens the file, creating it if it is absent, writes one line and closes it
            // again.
            using (StreamWriter sw = File.AppendText(_path))
                sw.WriteLine(DateTime.Now.ToString() + " [Update] " + message);
        }
    }
}
