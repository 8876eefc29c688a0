using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Xml.Linq;

namespace CalreVan
{
    /// <summary>
    /// An object of the Unite metods
    /// </summary>
    public static class OAPHelperMethods
    {
        /// <summary>
        /// Read a string from NetworkStream
        /// </summary>
        /// <param name="s">the stream</param>
        /// <param name="en">encoding</param>
        /// <param name="leaveOpen">not using by default</param>
        /// <returns></returns>
        public static string FromStream(NetworkStream s, Encoding en, bool leaveOpen = false)
        {
            string stringer = null;
            try
            {
                // Disposing the reader also closes the network stream unless leaveOpen is true.
                using (var reader = new StreamReader(s, en, true, 8192, leaveOpen))
                {
                    // Reads only what is already buffered: it stops when Peek finds no data, so a
                    // message split across packets comes back partial.
                    while (s.CanRead && reader.Peek() > 0)
                    {
                        int ch = reader.Read();
                        if (ch < 0)//end of the file
                            break;
                        // Line breaks are dropped when characters are joined, so for example
                        // "<a>\n</a>" becomes "<a></a>".
                        if (ch != '\r' && ch != '\n')
                            stringer += (char)ch;
                    }
                }
            }
            catch (SocketException)
            {
                // Read errors yield null, the same as the null result when nothing was read.
                return null;
            }
            catch (Exception) // strumień nie został dobrze odczytany
            {

                return null;
            }
            return stringer;
        }
        /// <summary>
        /// ustalenie czy rożnica pomiedzy aktualnym czasem jest większa od nazawego wzgledem czasu date
        /// </summary>
        /// <param name="date"></param>
        /// <param name="miliseconds"></param>
        /// <param name="relativeTo">Local or UTC</param>
        /// <returns></returns>
        public static bool IsTimeout(DateTime date, int miliseconds, DateTime relativeTo)
        {
            DateTime now = relativeTo;
            // A date later than relativeTo also counts as a timeout, e.g. a clock moved backwards.
            if (date.AddMilliseconds(miliseconds) < now || date > now)
                return true;
            return false;
        }
        /// <summary>
        /// Rozdzielenie wielu wiadomości w jednym ciągu znaków na więcej ciągów znaków po jednej wiadomości
        /// </summary>
        /// <param name="line"></param>
        public static List<string> CombineManyElements(string line)
        {
            var msglist = new List<string>();
            if (!string.IsNullOrEmpty(line))
            {
                // Only this exact UTF-8 declaration is removed; any other form makes the wrapped
                // parse below fail.
                line = line.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", "");
                //dodaje jeden element na górze aby uniknąć błędów
                XDocument doc = XDocument.Parse("<root>" + line + "</root>");

                if (doc != null)
                {
                    foreach (var d in doc.Root.Elements())
                    {
                        // Each top-level element becomes one message string; text between elements
                        // is dropped.
                        msglist.Add(d.ToString());
                    }
                }

            }
            return msglist;
        }
    }
}
