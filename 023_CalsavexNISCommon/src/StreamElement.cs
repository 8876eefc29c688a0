/*
 * Shows a camera stream built from either a Stream or a StreamShot. Clicking it sends the stream
 * to a DisplayElement on the same panel, chosen by DisplayId. A picked flag switches it to the
 * selected image. RedrawAction ranks motion above picked, and picked above connected. For a shot,
 * appObject is the parent stream, while ownership and tooltip use the shot itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Common.ClientSide;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class StreamElement : ImageDeviceElement, IImages
    {
        public override bool ElementIsOwnedOfDevice(AppObject ob)
        {
            // When built from a shot, ownership is matched against the shot's Id, not the
            // stream's.
            if (streamShot != null)
            {
                return appObject != null && ob.Id == streamShot.Id;
            }
            return base.ElementIsOwnedOfDevice(ob);
        }

        //zones are stored in streamShot, not stream
        protected override ToolTip GetToolTip()
        {
            if (streamShot != null)
            {
                // An empty name is used when the server returns no object for the shot.
                string name = "";
                AppObject s = MessagesSender.Instance.GetAppObject(streamShot.Id);
                if (s != null)
                {
                    name = s.Name;
                }
                return ZonesHelper.GetToolTip(name);
            }
            return base.GetToolTip();
        }
        public StreamShot streamShot { get; set; }

        /// <summary>
        /// 0 means no display is chosen. Init then picks the panel's first display, and clicks are
        /// ignored until one is set.
        /// </summary>
        public long DisplayId { get; set; }

        [UserPropertyVideo("Video")]
        [XmlIgnore]
        public long _DisplayId
        {
            get
            {
                return DisplayId;
            }
            set
            {
                // Changing the target display unpicks this element, then asks the new display to
                // redraw all its elements.
                Unselect();
                DisplayId = value;
                DisplayElement displayElement = ParentShownPanel.GetElementsOfType<DisplayElement>().FirstOrDefault(x => x.Id == DisplayId);
                if (displayElement != null)
                {
                    displayElement.RedrawAllElements();
                }
            }
        }

        protected override void RedrawAction()
        {
            // Motion outranks the picked state, and both outrank the plain connected image.
            if (HasActive(State.motion))
            {
                SetImageSourceAsync(ObtainImage("motion"));
            }
            else if (picked)
            {
                SetImageSourceAsync(ObtainImage("Displayed"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("connected"));
            }

        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("connected");
            // The "Displayed" key is read from selected.png.
            bitmapEntries.Add("Displayed", "selected.png");
            bitmapEntries.Add("motion");

        }


        public StreamElement()
        {
            ImagePath = "Camera\\";
            ImageFolder = "Default";
        }
        public StreamElement(bool generateId)
            : base(generateId)
        {
            ImagePath = "Camera\\";
            ImageFolder = "Default";
        }

        public StreamElement(Stream stream, bool generateId)
            : this(generateId)
        {
            appObject = stream;
        }

        public StreamElement(StreamShot streamShot, bool generateId)
            : this(generateId)
        {
            // appObject is the parent stream fetched by parentStreamID. The shot is kept
            // separately.
            appObject = MessagesSender.Instance.GetAppObject(streamShot.parentStreamID);
            this.streamShot = streamShot;
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            LoadBitmaps();
            base.Init(initParameters);

            if (DisplayId == 0)
            {
                // When no display is stored, the first DisplayElement on the panel becomes the
                // target.
                DisplayElement el = ParentShownPanel.GetElementsOfType<DisplayElement>().FirstOrDefault();
                if (el != null)
                {
                    DisplayId = el.Id;
                }
            }
        }

        protected override void ImageBackground_MouseDown(object ob, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Only a left press on a connected device with a chosen display does anything here.
            // The base handler still runs in every case.
            if (mouseButtonEventArgs.LeftButton == MouseButtonState.Pressed && appObject != null && appObject.IsConnected && DisplayId != 0)
            {
                DisplayElement displayElement = ParentShownPanel.FindElementById(DisplayId) as DisplayElement;
                if (displayElement != null)
                {
                    if (streamShot == null)
                    {
                        // The current object is fetched from the server and its type checked
                        // before it is shown. A shot takes precedence over the parent stream.
                        AppObject obj = MessagesSender.Instance.GetAppObject(appObject.Id);
                        if (obj != null && obj is Stream)
                        {
                            displayElement.SetDisplayedStream(obj as Stream);
                        }
                    }
                    else
                    {
                        AppObject obj = MessagesSender.Instance.GetAppObject(streamShot.Id);
                        if (obj != null && obj is StreamShot)
                        {
                            displayElement.SetDisplayedStream(obj as StreamShot);
                        }
                    }
                }
            }

            base.ImageBackground_MouseDown(ob, mouseButtonEventArgs);
        }

        [NonSerialized]
        bool picked = false;
        public void Pick()
        {
            picked = true;
            // Both Pick and Unselect redraw at once, so the image follows the flag.
            Redraw();
        }

        public void Unselect()
        {
            picked = false;
            Redraw();
        }

        [XmlIgnore]
        public override List<Order> PossibleOrders
        {
            get
            {
                // Only Alarm-kind orders from the base list are offered.
                return base.PossibleOrders.Where(o => o.Kind == OrderKind.Alarm).ToList();
            }
        }
    }
}
