/*
 * Bindable, serializable node of a server folder tree. Each folder holds its child folders in an
 * observable collection and has flags for adding a subfolder and for having children. The
 * collection is created on first read, and each read of MyFolders recomputes IsNotEmptyFolder from
 * the current count.
 */
using Seldelor.Utilities.Bindable;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ServerFolder : BindableBase
    {
        public ServerFolder()
        {
        }

        bool addFolder;
        string addFolderName;
        ObservableCollection<ServerFolder> myFolders = null;
        bool isNotEmptyFolder;

        /// <summary>
        /// Name, Path and Banned raise no change notifications, unlike the properties below.
        /// </summary>
        public string Name { get; set; }
        public string Path { get; set; }
        public bool Banned { get; set; }

        public bool AddFolder
        {
            get
            {
                return addFolder;
            }
            set
            {
                this.SetProperty(ref addFolder, value, "AddFolder");
            }
        }

        public string AddFolderName
        {
            get
            {
                return addFolderName;
            }
            set
            {
                this.SetProperty(ref addFolderName, value, "AddFolderName");
            }
        }

        public ObservableCollection<ServerFolder> MyFolders
        {
            get
            {
                if (myFolders == null)
                {
                    myFolders = new ObservableCollection<ServerFolder>();
                }
                // The flag follows only reads of MyFolders. Adding to the returned collection
                // leaves it unchanged until the next read.
                if (myFolders.Count > 0)
                {
                    IsNotEmptyFolder = true;
                }
                else
                {
                    IsNotEmptyFolder = false;
                }
                // Raised on every read of MyFolders, whether or not the flag changed.
                OnPropertyChanged("IsNotEmptyFolder");
                return myFolders;
            }
            set
            {
                // Setting a new collection does not recompute IsNotEmptyFolder; the next get does.
                this.SetProperty(ref myFolders, value, "MyFolders");
            }
        }

        public bool IsNotEmptyFolder
        {
            get
            {
                return isNotEmptyFolder;
            }
            set
            {
                this.SetProperty(ref isNotEmptyFolder, value, "IsNotEmptyFolder");
            }
        }
    }
}
