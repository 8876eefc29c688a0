/*
 * Shows an addressed line, bound to a Polon6000AddressedLine, as an image element on the plan. It
 * draws the bypass, damage or normal image by priority. Its tooltip is built from the loop number
 * and the line's type and control-topology texts. DevChanged replaces the bound object only with
 * an addressed line of the same Id and leaves the tooltip as it was.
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
    /// Класс интерактивного элемента адресного шлейфа П6000. 
    /// </summary>
    [Serializable]
    public class InteractiveLine6000Element : ImageDeviceElement, IImages
    {
        public InteractiveLine6000Element():base()
        {
            ImagePath = "InteractiveLine6000\\";
            ImageFolder = "Default";
        }

        public InteractiveLine6000Element(Polon6000AddressedLine polon6000Line) : this()
        {
            this.appObject = polon6000Line;
        }
        
        public override void DevChanged(AppObject ob)
        {
            // The type check matters because GetToolTip casts the bound object to
            // Polon6000AddressedLine.
            if ((ob is Polon6000AddressedLine) && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }        
        }

        protected override void InitImages()
        {
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("normal");
        }

        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                string toolTip = "";

                // Name and loop number always appear, and the type and topology lines are appended
                // only when their text is non-empty. An empty topology text, for example, leaves
                // at most three lines.
                toolTip = dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + Environment.NewLine +
                dictionary.Instance["Loop number"] + ": " + ((Polon6000AddressedLine)_AppObject).LoopNb.ToString();

                if (!String.IsNullOrEmpty(((Polon6000AddressedLine)_AppObject).AddressedLineTypeText))
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Addressed Line Type"] + ": " + ((Polon6000AddressedLine)_AppObject).AddressedLineTypeText;
                }

                if (!String.IsNullOrEmpty(((Polon6000AddressedLine)_AppObject).AddressedLineControlTopologyText))
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Addressed Line Control Topology"] + ": " + ((Polon6000AddressedLine)_AppObject).AddressedLineControlTopologyText;
                }

                return ZonesHelper.GetToolTip(toolTip);
            }

            // With nothing bound the base tooltip is returned.
            return base.GetToolTip();
        }

        protected override void RedrawAction()
        {
            // Bypass outranks damage. No alarm image is registered, so alarms do not change the
            // picture.
            if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else
            {
                SetImageSourceAsync(ObtainImage("normal"));
            }
        }
    }
}
