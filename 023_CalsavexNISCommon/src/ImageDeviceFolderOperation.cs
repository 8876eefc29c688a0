/*
 * Carries one folder operation on device images in serializable form: the kind of operation, the
 * old and new names, the root path and the files that go with it.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ImageDeviceFolderOperation
    {
        public FolderOperation Operation { get; set; }
        public string OldName { get; set; }
        public string NewName { get; set; }
        public string RootPath { get; set; }
        public List<TransferedFile> Files { get; set; }
        public ImageDeviceFolderOperation()
        {
            if (Files == null)
                Files = new List<TransferedFile>();
        }
    }
}
