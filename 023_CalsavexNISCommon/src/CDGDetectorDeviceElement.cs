/*
 * Shows a detector as an image element on the plan, drawing the alarm, damage or normal image by
 * priority. Its tooltip has several lines built from the bound detector's name, register address,
 * zone, type and serial number. DevChanged replaces the bound object when the Id matches and
 * rebuilds the tooltip on the dispatcher thread.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента датчика модуля CDG.
    /// </summary>
    [Serializable]
    public class CDGDetectorDeviceElement : AlarmableElement, IImages
    {
        public CDGDetectorDeviceElement():base()
        {
            ImagePath = "CDG\\Detector\\";
            ImageFolder = "Default";
        }

        public CDGDetectorDeviceElement(CDGBaseElement el) : this()
        {
            appObject = el;
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("normal");
        }

        protected override void RedrawAction()
        {
            if (HasActive(State.alarm))
            {
                // Alarm outranks damage; otherwise the base class's NormalImage is used.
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

        public override void DevChanged(AppObject ob)
        {
            // Only an update for the object this element is bound to replaces it.
            if(_AppObject?.Id == ob.Id)
            {
                _AppObject = ob;
                if (_AppObject != null && WPFElement != null)
                {
                    Tools.DispatcherBeginInvoke(() => { WPFElement.ToolTip = GetToolTip(); }, DispatcherPriority.Normal);
                }
            }
        }

        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                string toolTip = "";

                // The casts require the bound object to be a CDGBaseElement. The name and
                // element-number lines are always present.
                toolTip = dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + Environment.NewLine +
                dictionary.Instance["Element number"] + ": " + ((CDGBaseElement)_AppObject).RegisterAddress.ToString();

                // A zone of 0 or less counts as no zone and is left out; Zone 3, for example, adds
                // a "Zone number: 3" line.
                if (((CDGBaseElement)_AppObject).Zone > 0)
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Zone number"] + ": " + ((CDGBaseElement)_AppObject).Zone.ToString();
                }

                // The type line is always added, with its text taken from CDGTools for the
                // SensorType value.
                toolTip += Environment.NewLine + dictionary.Instance["Type"] + ": " + CDGTools.getDetectorType(((CDGBaseElement)_AppObject).SensorType);

                if (!string.IsNullOrEmpty(((CDGBaseElement)_AppObject).SerialNumber))
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Serial number"] + ": " + ((CDGBaseElement)_AppObject).SerialNumber;
                }

                return ZonesHelper.GetToolTip(toolTip);
            }

            // With no bound object the base tooltip is returned.
            return base.GetToolTip();
        }
    }
}
