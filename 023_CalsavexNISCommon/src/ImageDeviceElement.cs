/*
 * Base for device elements drawn as a single image chosen from a folder of bitmaps. LoadBitmaps
 * builds bitmapEntries from FullPath, and subclasses register their keys in InitImages. When files
 * are absent, LoadBitmaps fetches them from the server and loads again. Redraw handles the license
 * and connection cases, then defers to RedrawAction. SetImageSourceAsync moves every image change
 * onto the Image's dispatcher. Init and InitForSynopticTable both go through Initialize, which
 * loads the bitmaps and builds the ImageDeviceControl hosting the image.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DorsaTor.CachedBitmapImages;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using Calsavex.NIS.Common.BaseClasses;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Utilities;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public abstract class ImageDeviceElement : DeviceElement
    {
        /// <summary>
        /// Not serialized, so it is null after deserialization until LoadBitmaps runs. Redraw
        /// returns early while it is null.
        /// </summary>
        [NonSerialized]
        internal BitmapEntries bitmapEntries;

        /// <summary>
        /// A client asks the server for the folder list through MessagesSender. The server lists
        /// the subdirectories under its own base directory, VisualElementDirectory and imgPath.
        /// </summary>
        public static List<ImageListFolderPacket> GetImageFolders(string imgPath)
        {
            List<ImageListFolderPacket> retVal = new List<ImageListFolderPacket>();
            if (!ApplicationType.AmIServer)
            {
                retVal = MessagesSender.Instance.GetDirectorysListForVisualElement(imgPath);
            }
            else
            {
                // The parts are joined by plain concatenation, so imgPath needs its own trailing
                // separator, like the "FireDetector\\" values the subclasses use.
                DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + VisualElementDirectory + imgPath);
                foreach (var item in di.GetDirectories())
                {
                    retVal.Add(new ImageListFolderPacket(item.Name, false));
                }
            }
            return retVal;
        }

        [XmlIgnore]
        public System.Collections.Hashtable ImagesNames
        {
            get
            {
                // Needs LoadBitmaps to have run first, because bitmapEntries is dereferenced
                // without a null check.
                return bitmapEntries.ImagesNames;
            }
        }

        public static string ImageFolderDefault = "Default";

        /// <summary>
        /// returns bitmap STRICTLY from bitmapEntries
        /// </summary>
        protected BitmapImage ObtainImage(string key)
        {
            // Looks the key up only in the current bitmapEntries. A key that InitImages never
            // registered cannot come from anywhere else.
            return bitmapEntries.ObtainImage(key);
        }

        const Double scaleImg = 0.7619047619047619;

        [NonSerialized]
        protected BitmapImage imageNoLicense;

        public ImageDeviceElement()
        {
        }

        public ImageDeviceElement(bool generateId)
            : base(generateId)
        {
        }

        [NonSerialized]
        System.Windows.Controls.Image img;
        [XmlIgnore]
        public System.Windows.Controls.Image ImageBackground
        {
            get
            {
                return img;
            }
            set
            {
                this.SetProperty(ref img, value, "ImageBackground");
            }
        }
        /// <summary>
        /// Raises the change notification again without replacing the Image, and only when an Image
        /// exists.
        /// </summary>
        public void RefreshImageSource()
        {
            if (ImageBackground != null)
            {
                OnPropertyChanged("ImageBackground");
            }
        }

        [XmlIgnore, IgnoreDataMember]
        public ImageDeviceControl MyControl
        {
            get
            {
                // Returns null when there is no WPF element, and also when the element is not an
                // ImageDeviceControl.
                if (WPFElement == null)
                {
                    return null;
                }
                return WPFElement as ImageDeviceControl;
            }
        }

        public static string ImageFolderPropertyName
        {
            get
            {
                ImageDeviceElement sample = null;
                return ReflectionUtility.GetPropertyName(() => sample.ImageFolder);
            }
        }

        [UserPropertyImages("Appearance")]
        public string ImageFolder
        {
            get
            {
                return imageFolder;
            }
            set
            {
                // On a client every assignment reloads all bitmaps and redraws. On the server the
                // value is only stored.
                imageFolder = value;
                if (!ApplicationType.AmIServer)
                {
                    LoadBitmaps();
                    Redraw();
                }
            }
        }
        private string imageFolder;

        [XmlIgnore]
        public string ImagePath { get; set; }

        public String FullPath
        {
            get
            {
                // Example: ImagePath "FireDetector\\" and ImageFolder "Default" give the base
                // directory, VisualElementDirectory and "FireDetector\\Default\\".
                return AppDomain.CurrentDomain.BaseDirectory + VisualElementDirectory + ImagePath + ImageFolder + "\\";
            }
        }

        public String FullPathCommon
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory + VisualElementDirectory + "Common\\";
            }
        }

        private delegate void DelSetImageSourceAsync(BitmapImage image);
        /// <summary>
        /// Off the UI thread the method queues itself with BeginInvoke and returns before the
        /// source is set. It does nothing while ImageBackground is null.
        /// </summary>
        protected virtual void SetImageSourceAsync(BitmapImage image)
        {
            if (ImageBackground != null)
            {
                if (ImageBackground.Dispatcher.CheckAccess())
                    ImageBackground.Source = image;
                else
                {
                    ImageBackground.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DelSetImageSourceAsync(SetImageSourceAsync), image);
                }
            }
        }

        /// <summary>
        /// Loads the shared noLicense image first, then the device bitmaps. Whenever a server fetch
        /// writes a new file, the whole method runs again from the start. After that inner call
        /// returns, the outer call carries on with its own remaining steps.
        /// </summary>
        public void LoadBitmaps()
        {
            string cmPath = FullPathCommon + "noLicense.png";
            if (File.Exists(cmPath))
            {
                imageNoLicense = CachedBitmapImages.FromFile(cmPath);
            }
            else
            {
                // The common folder is fetched only when noLicense.png is absent. It is reloaded
                // only if the fetch wrote something.
                bool tryFurther = TryToGetBitmapsFromServer(VisualElementDirectory + "Common\\");
                if (tryFurther)
                {
                    LoadBitmaps();
                }
            }

            // A new BitmapEntries replaces any earlier set, so InitImages has to run right after
            // it to register the keys again.
            bitmapEntries = new BitmapEntries(FullPath);

            InitImages();

            // If any registered image is missing, the files of this element's folder are requested
            // from the server.
            if (!bitmapEntries.AllLoaded)
            {

                bool tryFurther = TryToGetBitmapsFromServer(VisualElementDirectory + ImagePath + ImageFolder + "\\");
                if (tryFurther)
                {
                    LoadBitmaps();
                }
            }
        }

        /// <summary>
        /// Returns true only when at least one absent file was written, which tells LoadBitmaps to
        /// try again.
        /// </summary>
        private bool TryToGetBitmapsFromServer(string directory)
        {
            try
            {
                // A null list counts as nothing written, so the method returns false.
                List<TransferedFile> list = MessagesSender.Instance.GetBitmapsForDirectory(directory);
                bool requestBitmapsTryAgain = false;
                if (list != null)
                {
                    foreach (var item in list)
                    {
                        // The local target directory is created when the first listed item is
                        // handled.
                        string path = AppDomain.CurrentDomain.BaseDirectory + directory;
                        if (!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                        string filePath = path + item.FileName;
                        // Names that resolve outside the target directory are skipped and never
                        // written.
                        if (!IsInsideDirectory(path, filePath))
                        {
                            continue;
                        }
                        // Existing files are never overwritten; only a file actually written
                        // triggers a retry.
                        if (!File.Exists(filePath))
                        {
                            var img = item.Image;
                            if (img != null)
                            {
                                img.Save(filePath);
                                requestBitmapsTryAgain = true;
                            }
                        }
                    }
                }
                return requestBitmapsTryAgain;
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as nothing written, so LoadBitmaps stops
                // retrying.
                LogsTools.AddLogToFile("TryToGetDirectoryFromServer: Path: " + (directory ?? "") + " " + e.Message + (e.StackTrace ?? ""));
                return false;
            }
        }

        /// <summary>
        /// Example: "C:\\App\\VE\\Common" becomes "C:\\App\\VE\\Common\\". "..\\x.png" resolves to
        /// "C:\\App\\VE\\x.png", which fails the prefix test. The appended separator stops a
        /// sibling folder such as "Common2" from matching. The length test rejects the directory
        /// itself.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string filePath)
        {
            string fullDir = Path.GetFullPath(directory);
            if (!fullDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                fullDir += Path.DirectorySeparatorChar;
            }
            string fullFile = Path.GetFullPath(filePath);
            return fullFile.Length > fullDir.Length && fullFile.StartsWith(fullDir, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Empty here. Subclasses add the keys their Redraw logic requests.
        /// </summary>
        protected virtual void InitImages()
        {

        }

        /// <summary>
        /// Subclasses cannot change this order. Without bitmaps nothing is drawn. An expired
        /// license shows noLicense even when the device is disconnected. A null or disconnected
        /// object shows noCom. Only then does RedrawAction run.
        /// </summary>
        public sealed override void Redraw()
        {
            if (bitmapEntries == null)
            {
                return;
            }
            if (appObject != null && appObject.IsLicenseExpired)
            {
                SetImageSourceAsync(imageNoLicense);
                return;
            }
            if (appObject == null || !appObject.IsConnected)
            {
                SetImageSourceAsync(ObtainImage("noCom"));
                return;
            }
            RedrawAction();
        }

        protected virtual void RedrawAction()
        {

        }

        /// <summary>
        /// Bitmaps are loaded before base.Init. The stored appObject is swapped for the client's
        /// current instance with the same Id.
        /// </summary>
        public override void Init(VisualElementInitParameters initParameters)
        {
            Initialize();
            if (appObject != null)
            {
                appObject = ClientSide.ClientSide.Instance.GetCurrentAppObject(appObject.Id);
            }
            base.Init(initParameters);
        }

        public override void InitForSynopticTable(System.Windows.Controls.Canvas canvas)
        {
            Initialize();
            SetLeft = 12;

            base.InitForSynopticTable(canvas);
        }

        public void Initialize()
        {
            LoadBitmaps();
            SetImageBackground();
        }

        /// <summary>
        /// Queued on the application dispatcher at Background priority, so the reload and redraw
        /// run on the UI thread after higher-priority work.
        /// </summary>
        public void ReloadDeviceBitmaps()
        {
            Application.Current.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                (Action)(() =>
                {
                    this.LoadBitmaps();
                    this.Redraw();
                }));
        }
        /// <summary>
        /// The control and the Image are created only when missing, so earlier instances are
        /// reused.
        /// </summary>
        private void SetImageBackground()
        {
            if (MyControl == null)
            {
                WPFElement = new ImageDeviceControl(false)
                {
                    DataContext = this
                };
            }
            if (ImageBackground == null)
            {
                ImageBackground = new System.Windows.Controls.Image();
            }
            MyControl.Name = "ImageDeviceElement";

            MyControl.MouseDown += ImageBackground_MouseDown;
            MyControl.MouseRightButtonUp += ImageBackground_MouseRightButtonUp;
            MyControl.MouseEnter += ImageBackground_MouseEnter;
            // A tooltip is set only when the device has a name that is not blank.
            if (_AppObject != null && !String.IsNullOrWhiteSpace(_AppObject.Name))
            {
                ImageBackground.ToolTip = GetToolTip();
            }
        }

        /// <summary>
        /// Each hover copies the current name from the client's copy of the device and rebuilds the
        /// tooltip on the WPF element.
        /// </summary>
        void ImageBackground_MouseEnter(object sender, EventArgs e)
        {
            if (_AppObject != null)
            {
                var obj = ClientSide.ClientSide.Instance.GetCurrentAppObject(_AppObject.Id);
                if (obj != null)
                {
                    this._AppObject.Name = obj.Name;
                    WPFElement.ToolTip = GetToolTip();
                }
            }
        }

        void ImageBackground_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Calsavex.NIS.Common.ClientSide.ClientMethods.ShowLegend(this, canvas);
        }

        protected override void SetDefaultScale()
        {
            // Height scale comes from the configured element size relative to DEFAULT_HEIGHT. A
            // ratio of 1 keeps the element square.
            originalScaleY = ClientSide.ClientSide.Instance.VisualElementSize / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1;
        }

        protected override void AdjustSizeAndScale()
        {
            base.AdjustSizeAndScale();
            // The selection border is resized only while the element is selected.
            if (Selected)
            {
                SetBorderSize();
            }
        }
    }
}
