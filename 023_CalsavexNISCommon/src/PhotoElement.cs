/*
 * Shows a person's photo inside an Image, drawn with an optional border, and picks the person from
 * access-control events. SetPhoto takes a person id from the log and LoadPhoto looks for a
 * matching file on disk. SetPhotoAsync loads the file into the photo field on the Image's thread,
 * and Redraw then renders photo and border into a new bitmap that becomes the Image source. While
 * the Image is null, both loading and redrawing do nothing. Changes to size or BorderThickness
 * trigger Redraw, because the bitmap is built at the element's current size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using System.Windows;
using System.Windows.Controls;
using System.Web;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using Logs;
using NorroTor;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PhotoElement : VisualElement, IReaders
    {
        [XmlIgnore]
        public Image MyPhoto => WPFElement as Image;

        /// <summary>
        /// Person id whose file LoadPhoto looks for. It is kept after a load, so OnLoad looks up
        /// the same person again. A value of 0 or below means no photo.
        /// </summary>
        private long tempPhotoId;

        /// <summary>
        /// The loaded bitmap is marked non-serialized, so it is not stored with the element.
        /// </summary>
        [field: NonSerialized()]
        private BitmapImage photo;

        /// <summary>
        /// Static, so one counter is shared by all PhotoElement instances. LoadPhoto raises it and
        /// SetPhotoAsync sets it back to 0.
        /// </summary>
        private static int photoLoadCounter;

        /// <summary>
        /// The Image is created before base.Init, so MyPhoto is already available while the base
        /// initialises.
        /// </summary>
        public override void Init(VisualElementInitParameters initParameters)
        {
            WPFElement = new Image();
            base.Init(initParameters);
        }
        public override void OnLoad()
        {
              LoadPhoto();
        }

        private delegate void DelSetPhotoAsync(string path);
        /// <summary>
        /// Stores the bitmap in photo but does not touch the Image; the caller's Redraw shows it.
        /// An empty path clears the photo. Off the UI thread, Dispatcher.Invoke blocks and reruns
        /// this method on the Image's thread.
        /// </summary>
        private void SetPhotoAsync(string path)
        {
            photoLoadCounter = 0;
            if (MyPhoto != null)
            {
                if (MyPhoto.Dispatcher.CheckAccess())
                {
                    if (path == "")
                    {
                        this.photo = null;
                    }
                    else
                    {
                        this.photo = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromFile(path);
                    }
                }
                else
                {
                    MyPhoto.Dispatcher.Invoke(DispatcherPriority.Normal, new DelSetPhotoAsync(SetPhotoAsync), path);
                }
            }
        }
        /// <summary>
        /// Searches for the file in two places, in order. For person 42 it tries
        /// BaseDirectory\Panels\42.jpg, then BaseDirectory\Photos\42.png, and clears the photo if
        /// neither exists.
        /// </summary>
        private void LoadPhoto()
        {
            photoLoadCounter++;
            // When the shared counter reaches 3, it clears the photo instead of searching.
            if (photoLoadCounter >= 3)
            {
                photoLoadCounter = 0;
                SetPhotoAsync(string.Empty);
            }
            else
            {
                if (this.tempPhotoId > 0)
                {
                    string filePath = AppDomain.CurrentDomain.BaseDirectory + "Panels\\" + this.tempPhotoId + ".jpg";
                    {
                        if(File.Exists(filePath))
                        {
                            SetPhotoAsync(filePath);
                        } else
                        {
                            filePath = AppDomain.CurrentDomain.BaseDirectory + "Photos\\" + this.tempPhotoId + ".png";
                            if (File.Exists(filePath))
                            {
                                SetPhotoAsync(filePath);
                            }
                            else
                            {
                                SetPhotoAsync(string.Empty);
                            }
                        }

                    }
                }
                else
                {
                    SetPhotoAsync(string.Empty);
                }
            }
        }

        /// <summary>
        /// Logs of type BODY_TEMP clear the photo. An ACLog is used only when its DevId matches a
        /// door in LReaders that is not an IntegraDoor, and an AccessEvent always supplies
        /// CompositePersonId. Any other log leaves the current photo in place.
        /// </summary>
        internal void SetPhoto(Log log)
        {
            if (log.LType == Logs.Enum.LogType.BODY_TEMP)
            {
                SetPhotoAsync(string.Empty);
                Redraw();
                return;
            }

            if (log is ACLog)
            {
                // Matches the log's device id against the selected reader doors.
                Door dRelated = LReaders.FirstOrDefault(x => x.Id == ((ACLog)log).DevId);
                if (dRelated != null && !(dRelated is IntegraDoor))
                {
                    this.tempPhotoId = (log as ACLog).PersonId;
                    LoadPhoto();
                    Redraw();
                    return;
                }
            } else if(log is Calsavex.NIS.Common.AccessEvents.AccessEvent)
            {
                this.tempPhotoId = ((Calsavex.NIS.Common.AccessEvents.AccessEvent)log).CompositePersonId;
                LoadPhoto();
                Redraw();
                return;
            }
        }

        /// <summary>
        /// Sets the default height to 200 units as a share of the visualization's default height.
        /// The width-to-height ratio of 1 makes the default shape square.
        /// </summary>
        protected override void SetDefaultScale()
        {
            base.originalScaleY = 200.0 / ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1;
        }
        /// <summary>
        /// Stores the new width and applies it to the Image. It then redraws, because
        /// PhotoWithBorder sizes its bitmap from Width and Height.
        /// </summary>
        protected override double SetWidth
        {
            set
            {
                width = value;
                if (WPFElement != null)
                {
                    WPFElement.Width = width;
                    Redraw();
                }
            }
        }
        /// <summary>
        /// Same as SetWidth, for height.
        /// </summary>
        protected override double SetHeight
        {
            set
            {
                height = value;
                if (WPFElement != null)
                {
                    WPFElement.Height = height;
                    Redraw();
                }
            }
        }
       
        private double borderThickness = 1;

        public PhotoElement()
        {
        }

        /// <summary>
        /// Renders at 96 DPI into a bitmap of (int)Width by (int)Height, so fractional sizes are
        /// truncated. The photo is stretched over the whole area and the border is drawn on top.
        /// </summary>
        private BitmapSource PhotoWithBorder()
        {

            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Width, (int)Height, 96, 96, PixelFormats.Pbgra32);
            Rect rect = new Rect(0, 0, Width, Height);
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                if (this.photo != null)
                {
                    dc.DrawImage(this.photo, rect);
                }
                if (BorderThickness > 0)
                {
                    // The border rectangle is inset by 0.75 times the pen width. For example,
                    // thickness 4 on a 100x80 element gives an inset of 3 and a rectangle of
                    // (3,3,94,74).
                    double border =BorderThickness*0.75;
                    double x = ((double)Width) - 2 * border;
                    double y = ((double)Height) - 2 * border;
                    // A WPF Rect cannot have a negative size, so very small elements keep a tiny
                    // positive size instead.
                    if (x <= 0) x = 0.01;
                    if (y <= 0) y = 0.01;
                    Rect rectInner = new Rect(border, border, x, y);

                    dc.DrawRectangle(Brushes.Transparent, new Pen(Brushes.Black, BorderThickness), rectInner);
                }
            }

            // Generating the bitmap.
            bitmap.Render(dv);
            return bitmap;
        }
        /// <summary>
        /// Queued with BeginInvoke on the application dispatcher, so it returns before the new
        /// bitmap is built and can be called from any thread.
        /// </summary>
        public override void Redraw()
        {
            if (MyPhoto != null)
            {
                Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    MyPhoto.Source = PhotoWithBorder();
                }), System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
       

        /// <summary>
        /// Scales the border together with the element. The BorderThickness setter then redraws.
        /// </summary>
        protected override void Rescale(double scale)
        {
            BorderThickness *= (float)scale;
        }
        /// <summary>
        /// Setting the value redraws at once.
        /// </summary>
        [UserPropertyNumeric("BorderThickness", 0, 10, 1, null)]
        public double BorderThickness
        {
            get { return borderThickness; }
            set { borderThickness = value; Redraw(); }
        }

        /// <summary>
        /// Doors whose events may change the photo in SetPhoto.
        /// </summary>
        public List<Door> LReaders { get; set; }

        [XmlIgnore]
        public List<Door> PossibleReaders
        {
            // Rebuilt on each read from the client's current app objects, keeping only doors with
            // card readers. It is not serialized.
            get { return ClientSide.ClientSide.Instance.CurrentAppObjects.OfType<Door>().Where(x=>x.HasCardReaders).ToList(); }
        }
    }
}
