/*
 * Describes a folder listing exchange: the request names a folder, which is null by default, and
 * the response returns ItemInfo entries built from file paths or FileInfo objects.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DorteZa.Command
{
    [Serializable]
    public class ItemInfo
    {
        public ItemInfo()
        { }
        /// <summary>
        /// A null path passes a null FileInfo on, and a path to a missing file fails the Exists
        /// check; in both cases every field keeps its default.
        /// </summary>
        public ItemInfo(string file = null) : this(file != null ? new FileInfo(file) : null) { }
        public ItemInfo(FileInfo fi)
        {
            if (fi != null && fi.Exists)
            {
                this.Name = fi.Name;
                this.Size = fi.Length;
                this.TimeCreated = fi.CreationTime;
            }
        }
        /// <summary>
        /// None of the constructors set IsFolder, so callers must mark folder entries themselves.
        /// </summary>
        public bool IsFolder { get; set; } = false;
        public string Name { get; set; }
        public DateTime TimeCreated { get; set; }
        public long Size { get; set; }
    }

    [Serializable]
    public class ExportDataList
    {
        public string Folder { get; set; } = null;
    }

    [Serializable]
    public class ExportDataListRequest : ExportDataList
    {
        public ExportDataListRequest(string folder = null)
        {
            this.Folder = folder;
        }
    }

    [Serializable]
    public class ExportDataListResponse : ExportDataList
    {
        public List<ItemInfo> Items { get; set; }
    }
}
