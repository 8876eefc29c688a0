/*
 * Cuts packages out of the text a reader has gathered. Each builder looks at the text from its
 * start and returns the first complete package, with End just past its closing separator, or null
 * when no package is complete yet. The text itself is not changed, so the caller removes the
 * consumed part. One builder takes the content between a start marker and a stop marker; the other
 * takes the content before a single separator.
 */
using System;
using System.Linq;
using Logs;
using Calsavex.NIS.Common.Essential.Integrations.DataReader.Communication;
using Calsavex.NIS.Common.Essential.Integrations.DataReader;

namespace Calsavex.NIS.Common.Essential.Integrations.DataReader.TextReader
{
    [Serializable]
    public abstract class PackageBuilderBase
    {
        /// <summary>
        /// Returns null when data holds no complete package.
        /// </summary>
        public abstract ReaderPackage TryBuildPackage(string data, long objectId);

    }

    [Serializable]
    public class StartStopSeparatorPackageBuilder : PackageBuilderBase
    {
        private string _startSeparator;
        private string _stopSeparator;

        public StartStopSeparatorPackageBuilder()
        { }

        public string Start
        {
            get { return _startSeparator; }
            set { _startSeparator = value; }
        }
        public string Stop
        {
            get { return _stopSeparator; }
            set { _stopSeparator = value; }
        }

        public StartStopSeparatorPackageBuilder(string startSeparator, string stopSeparator)
        {
            _startSeparator = startSeparator;
            _stopSeparator = stopSeparator;
        }
        public override ReaderPackage TryBuildPackage(string data, long objectId)
        {
            // Example: with start "<" and stop ">", the data "xx<abc>yy" gives a start index of 2,
            // a stop index of 6, content "abc" and End 7. The text before the start marker is
            // dropped along with the package.
            if (data.Contains(_startSeparator) && data.Contains(_stopSeparator))
            {
                int indexOfStartSeparator = data.IndexOf(_startSeparator);
                // The stop search begins at the start marker, so a stop marker that comes earlier
                // is ignored, and a missing stop gives -1 and no package. If the start and stop
                // strings are the same, the search finds the start marker itself, the two indices
                // are equal, and no package is ever built.
                int indexOfStopSeparator = data.IndexOf(_stopSeparator, indexOfStartSeparator);
                if (indexOfStartSeparator < indexOfStopSeparator)
                {
                    var content = data.Substring(indexOfStartSeparator + _startSeparator.Length,
                        indexOfStopSeparator - (indexOfStartSeparator + _startSeparator.Length));
                    return new ReaderPackage() { SenderAppObjectId = objectId, Content = content, CreatedTimeStamp = DateTime.Now, End = indexOfStopSeparator + _stopSeparator.Length };
                }
            }
            return null;
        }

        public override string ToString()
        { return "Start/stop separator"; }
    }

    [Serializable]
    public class TextSeparatorPackageBuilder : PackageBuilderBase
    {
        private string _separator;

        public TextSeparatorPackageBuilder()
        { }

        public string Separator
        {
            get { return _separator; }
            set { _separator = value; }
        }

        public TextSeparatorPackageBuilder(string separator)
        {
            _separator = separator;
        }
        public override ReaderPackage TryBuildPackage(string data, long objectId)
        {
            // Example: with separator "#", the data "12#34#" gives content "12" and End 3, leaving
            // "34#" for the next call. Data with no separator gives null.
            if (data.Contains(_separator))
            {
                var all = data.Split(new string[] { _separator }, StringSplitOptions.None);
                return new ReaderPackage() { SenderAppObjectId = objectId, Content = all[0], CreatedTimeStamp = DateTime.Now, End = data.IndexOf(_separator, StringComparison.Ordinal) + _separator.Length };
            }
            return null;
        }

        public override string ToString()
        { return "Simply text separator"; }
    }
}
