/*
 * Shows a Listec line as an alarm, damage or normal image. Its tooltip gives the line's name and
 * number, and DevChanged keeps the stored line in step with device updates.
 */
using System;
using System.Windows.Controls;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class ListecLineDeviceElement : AlarmableElement, IImages
    {
        public ListecLineDeviceElement()
        {
            ImagePath = @"Listec\Line\";
            ImageFolder = "Default";
        }

        public ListecLineDeviceElement(ListecLine line)
            : this()
        {
            appObject = line;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("normal");
        }

        /// <summary>
        /// Falls back to the translated word alone when no ListecLine is held.
        /// </summary>
        protected override ToolTip GetToolTip()
        {
            string basicDescription = Translation.dictionary.Instance["Name"];

            if (_AppObject != null)
            {
                ListecLine line = _AppObject as ListecLine;
                if (line != null)
                {
                    basicDescription = Translation.dictionary.Instance["Name"] + ": " + _AppObject.Name +
                        Environment.NewLine + Translation.dictionary.Instance["Number"] + ":" + line.Nb;
                }
            }
            return ZonesHelper.GetToolTip(basicDescription);
        }

        /// <summary>
        /// Replaces the held line only for a ListecLine with the same Id that IsTheSame also
        /// accepts.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            base.DevChanged(ob);
            if (ob is ListecLine && _AppObject != null && _AppObject.Id == ob.Id && _AppObject.IsTheSame(ob))
            {
                _AppObject = ob;
            }
        }

        /// <summary>
        /// Alarm outranks damage; any other state shows NormalImage.
        /// </summary>
        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else 
            {
                SetImageSourceAsync(NormalImage);
            }
        }

    }
}
