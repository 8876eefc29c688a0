using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Placeholder left on a panel where the element of a deleted device stood. It keeps the old
    /// element's place, size and layer, shows the "not existing device" image of its folder and
    /// names the former device in its tooltip.
    /// </summary>
    [Serializable]
    public class NotExistedDeviceElement : VisualElement, IImages
    {
        private const string ImageKey = "notExisted";

        [NonSerialized]
        private BitmapEntries bitmapEntries;

        private string imageFolder = ImageDeviceElement.ImageFolderDefault;

        public NotExistedDeviceElement()
        {
            ImagePath = @"NotExistedDevice\";
        }

        public string OldDeviceName { get; set; }

        public string OldDeviceType { get; set; }

        [XmlIgnore]
        public string ImagePath { get; set; }

        /// <summary>
        /// Built from a lambda so renaming ImageFolder keeps this name in step.
        /// </summary>
        public static string ImageFolderPropertyName
        {
            get
            {
                NotExistedDeviceElement sample = null;
                return ReflectionUtility.GetPropertyName(() => sample.ImageFolder);
            }
        }

        [UserPropertyImages("Appearance")]
        public string ImageFolder
        {
            get { return imageFolder; }
            set
            {
                imageFolder = value;
                if (!ApplicationType.AmIServer && WPFElement != null)
                {
                    LoadBitmaps();
                    Redraw();
                }
            }
        }

        [XmlIgnore]
        public Hashtable ImagesNames
        {
            get { return bitmapEntries == null ? new Hashtable() : bitmapEntries.ImagesNames; }
        }

        private string FullPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + VisualElementDirectory + ImagePath + ImageFolder + "\\"; }
        }

        [XmlIgnore]
        public ImageDeviceControl MyControl
        {
            get { return WPFElement as ImageDeviceControl; }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            if (WPFElement == null)
            {
                WPFElement = new ImageDeviceControl(false) { DataContext = this };
            }
            LoadBitmaps();
            base.Init(initParameters);
            WPFElement.ToolTip = GetToolTip();
        }

        public override void Redraw()
        {
            if (MyControl == null || bitmapEntries == null)
            {
                return;
            }
            if (MyControl.Dispatcher.CheckAccess())
            {
                MyControl.ImageDevice.Source = bitmapEntries.ObtainImage(ImageKey);
            }
            else
            {
                MyControl.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)Redraw);
            }
        }

        /// <summary>
        /// Loads the image of the folder; when it is missing here it is fetched once from the
        /// server and loaded again.
        /// </summary>
        public void LoadBitmaps()
        {
            bitmapEntries = new BitmapEntries(FullPath);
            bitmapEntries.Add(ImageKey);
            if (!bitmapEntries.AllLoaded && FetchBitmapsFromServer(VisualElementDirectory + ImagePath + ImageFolder + "\\"))
            {
                bitmapEntries = new BitmapEntries(FullPath);
                bitmapEntries.Add(ImageKey);
            }
        }

        private static bool FetchBitmapsFromServer(string directory)
        {
            try
            {
                var files = MessagesSender.Instance.GetBitmapsForDirectory(directory);
                bool written = false;
                string path = AppDomain.CurrentDomain.BaseDirectory + directory;
                if (files != null)
                {
                    Directory.CreateDirectory(path);
                    foreach (var file in files)
                    {
                        string filePath = Path.Combine(path, Path.GetFileName(file.FileName));
                        var image = file.Image;
                        if (!File.Exists(filePath) && image != null)
                        {
                            image.Save(filePath);
                            written = true;
                        }
                    }
                }
                return written;
            }
            catch (Exception e)
            {
                LogsTools.AddLogToFile("NotExistedDeviceElement: Path: " + directory + " " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Queued at background priority on the application dispatcher so it can be called from any
        /// thread.
        /// </summary>
        public void ReloadDeviceBitmaps()
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                (Action)(() =>
                {
                    LoadBitmaps();
                    Redraw();
                }));
        }

        protected override ToolTip GetToolTip()
        {
            string text = Translation.dictionary.Instance["NotExistedDeviceElement"];
            if (!string.IsNullOrEmpty(OldDeviceName))
            {
                text += Environment.NewLine + Translation.dictionary.Instance[Translation.Texts.Name] + ": " + OldDeviceName;
            }
            if (!string.IsNullOrEmpty(OldDeviceType))
            {
                text += Environment.NewLine + Translation.dictionary.Instance["Element"] + ": " + OldDeviceType;
            }
            return ZonesHelper.GetToolTip(text);
        }

        protected override void SetDefaultScale()
        {
            originalScaleY = ClientSide.ClientSide.Instance.VisualElementSize / ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1;
        }
    }
}
