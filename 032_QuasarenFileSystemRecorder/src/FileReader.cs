/*
 * Reads data-file headers from disk for a recorder, building each path as RootFolder\DataN.ndat
 * from an index based on the recorder's Setting. GetHeaderListNext walks the files as a linked
 * chain through each header's NextFileIndex, starting from Setting.LastFileIndex.
 */
using System.Collections.Generic;
using Quasaren.Common.Interfaces;

namespace Quasaren.FileSystem.Recorder
{
    public class FileReader
    {
        public FileReader(Recorder rec)
        {
            record = rec;
        }
        IRecorder record = null;

        /// <summary>
        /// Opens the file numbered one below Setting.LastFileIndex and decodes its first 90 bytes
        /// as a FileHeader. A missing file makes the FileStream constructor throw.
        /// </summary>
        public void ReadFileHeader()
        {
            byte[] tab = new byte[90];
            int index = record.Setting.LastFileIndex - 1;
            string path = record.RootFolder + "\\" + "" + "Data" + index.ToString() + ".ndat";
            System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            fs.Read(tab, 0, tab.Length);
            fs.Close();
            FileHeader hed = (FileHeader)Quasaren.Common.Serialize.BytesToType(tab, typeof(FileHeader));
            hed.CurrentIndex = index;
        }

        public List<FileHeader> GetHeaderListNext()
        {
            List<FileHeader> list = new List<FileHeader>();
            byte[] tab = new byte[120];
            int next = record.Setting.LastFileIndex;
            int first = next;
            string path = record.RootFolder + "\\" + "Data" + next.ToString() + ".ndat";
            int counter = 0;
           // Stops when the chain leads back to the starting index, or after 10000 headers.
           // Example: starting at 3 with links 3 to 4, 4 to 5 and 5 to 3 gives the headers of
           // files 3, 4 and 5. A missing file throws out of the loop.
           do
            {
                path = record.RootFolder + "\\" + "Data" + next.ToString() + ".ndat";
                System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                fs.Read(tab, 0, tab.Length);
                fs.Close();
                FileHeader hed =(FileHeader) Quasaren.Common.Serialize.BytesToType(tab, typeof(FileHeader));
                // CurrentIndex is taken from the index used to open the file, replacing whatever
                // the header on disk held.
                hed.CurrentIndex = next;
                list.Add(hed);
                next = hed.NextFileIndex;              
                if (first == next) break;
                counter++;
            }
            while (counter<10000);
           return list;
        }
    }
}
