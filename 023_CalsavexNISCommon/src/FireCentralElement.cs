/*
 * Shows a fire central as one image picked from its state. The base Redraw first handles the
 * missing-bitmaps, expired-license and no-connection cases and only then calls RedrawAction here.
 * RedrawAction ranks alarm above damage, and damage above the normal image.
 */
using System;
using System.Windows.Media.Imaging;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class FireCentralElement : AlarmableElement, IImages
    {

        public FireCentralElement()
        {
            // ImagePath has to be set before ImageFolder. On a client the ImageFolder setter loads
            // the bitmaps from a FullPath built from both values.
            ImagePath = "FireCentral\\";
            ImageFolder = "Default";
        }
        public FireCentralElement(CommonSystem central)
            : this()
        {
            // Chaining to this() sets up the images before the central is stored. The first load
            // therefore runs with no appObject.
            appObject = central;
        }
 
        public override void DevChanged(AppObject ob)
        {
            // Only a Polon6000 with the same Id as the tracked object replaces it. Any other
            // changed object is ignored.
            if (ob is Polon6000 && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("fireAlarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
        }

        protected override BitmapImage AlarmImage 
        { 
            get
            {
                return ObtainImage("fireAlarm");
            }
        }

        protected override BitmapImage NormalImage
        {
            get
            {
                // Damage is checked here as well, so NormalImage shows damage even when it is read
                // outside RedrawAction.
                if (this.HasActive(State.damage))
                    return ObtainImage("damage");
                else
                    return ObtainImage("normal");
            }
        }

        protected override void RedrawAction()
        {
            // Alarm outranks damage. A central with both states active shows the fireAlarm image.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
                return;
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
