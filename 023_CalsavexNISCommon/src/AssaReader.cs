/*
 * Holds only a reader identifier, plus a single shared list instance offered as an empty reader
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AssaReader
    {
        public static readonly List<AssaReader> EmptyReaders = new List<AssaReader>();

        public AssaReader()
        {
        }

        public long ReaderId { get; set; }
    }
}
