using System.Windows;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using System.IO;
using System.ComponentModel;
using System.Collections;
using Utilities;
using Calsavex.NIS.Common.Comunication;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property For IImages
	/// </summary>
	public class UserPropertyWithImages : UserProperty
    {
        #region Constructor

        #region UserPropertyWithImages
        /// <summary>
        /// Constructor To Update Available Imagesss For Visual Element.
        /// </summary>
        /// <param name="instance">Visual Element</param>
        /// <param name="property">This Property</param>
        public UserPropertyWithImages(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {

        }

        #endregion

        #endregion        

        #region Images Names

        #region ImagesNames
        /// <summary>
        /// Hash Table Includes Images Path And Image Name
        /// </summary>
        public Hashtable ImagesNames
        {
            // Reads only the first selected element; returns null when there is no instance or
            // that element is not IImages.
            get {
                Hashtable hashNames = null;
                if (_instance != null && _instance[0] is IImages)
                {
                    hashNames = (_instance[0] as IImages).ImagesNames;
                }
                return hashNames;
            }
        }

        #endregion

        #endregion

        #region PatialPath
        /// <summary>
        /// Partial Path To Images Property
        /// </summary>
        public string ImagesPath
        {
            get
            {
                // Falls back to an empty string, not null, when the first element is not IImages.
                string path = string.Empty;
                if (_instance != null && _instance[0] is IImages)
                {
                    path = (_instance[0] as IImages).ImagePath;
                }
                return path;
            }
        }

        #endregion

        #region RefreshList

        /// <summary>
        /// This Function Refresh Image Directory List.
        /// </summary>
        public void RefreshList()
        {
            // ImageDirectories is recomputed on every read, so raising the change makes bindings
            // fetch a fresh list.
            OnPropertyChanged("ImageDirectories");
        }

        /// <summary>
        /// This Function Refresh Image Directory List On Remove.
        /// This Because On Remove A Current Directory We Must Change Images Directory.
        /// </summary>
        public void refreshListOnRemove()
        {
            // Refresh first, then point Value at the first remaining directory, so the selection
            // never names the removed folder; an empty list leaves Value unchanged.
            RefreshList();
            if(ImageDirectories.Any())
            {
                Value = ImageDirectories[0];
            }
        }

        #endregion

        #region ImageDirectories

        /// <summary>
        /// Take All Image Directories For This Visual Element. 
        /// </summary>
        public List<ImageListFolderPacket> ImageDirectoriesList
        {
            get
            {
                // Every read calls the loader again, and a null result becomes an empty list, so
                // callers can always enumerate.
                List<ImageListFolderPacket> directories = ConnectionTools.LoadDirectorysListForVisualElement(ImagesPath);
                if(directories==null)
                {
                    return new List<ImageListFolderPacket>();
                }
                return directories;
                
            }
        }

        /// <summary>
        /// Take All Image Directories Names For This Visual Element. 
        /// </summary>
        public List<string> ImageDirectories
        {
            get
            {
                // Names follow the loader's order; each read triggers a new load.
                return ImageDirectoriesList.Select(x => x.ImageFolderName).ToList();
            }
        }

        #endregion

        #region CanRmove
        /// <summary>
        /// True only when Value names a listed folder that is not in the default folder; a null
        /// Value or an unlisted name gives false.
        /// </summary>
        public bool CanRemove
        {
            get
            {
                if (Value != null)
                {
                    // Matches by folder name; with duplicate names the first packet decides.
                    ImageListFolderPacket packet = ImageDirectoriesList.Where(x => x.ImageFolderName == (string)Value).FirstOrDefault();    
                    if (packet != null)
                    {
                        if(packet.ExistOnDefaultFolder)
                        {
                            return false;
                        }
                        return true;
                    }
                }
                return false;
            }
        }



        #endregion

        #region Text
        /// <summary>
        /// Labels are looked up in the translation dictionary on each read, so they follow the
        /// current language.
        /// </summary>
        public string TextPreview
        {
            get
            {
                return Translation.dictionary.Instance["Preview"];
            }
        }
        public string TextEdit
        {
            get
            {
                return Translation.dictionary.Instance["Edit"];
            }
        }
        public string TextAdd
        {
            get
            {
                return Translation.dictionary.Instance["Add"];
            }
        }
        public string TextRemove
        {
            get
            {
                return Translation.dictionary.Instance["Remove"];
            }
        }
        #endregion

    }
}
