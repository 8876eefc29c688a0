/*
 * Shows a conventional line as an image element on the plan. The image is chosen by alarm, bypass,
 * damage and test priority. The tooltip is built from the line's loop number, active text,
 * pre-reset time and text, and zone. DevChanged accepts only a Polon6000ConventionalLine with the
 * bound Id and does not touch the tooltip.
 */
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Media;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using Translation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Класс интерактивного элемента шлейфа П6000.
    /// </summary>
    [Serializable]
    public class ConventionalLine6000Element : AlarmableElement, IImages
    {
        public ConventionalLine6000Element():base()
        {
            ImagePath = "ConventionalLine6000\\";
            ImageFolder = "Default";
        }

        public ConventionalLine6000Element(Polon6000ConventionalLine polon6000Line) : this()
        {
            this.appObject = polon6000Line;
        }
        public override void DevChanged(AppObject ob)
        {
            // The type check keeps a differently typed object with the same Id from replacing the
            // bound one, which GetToolTip later casts to Polon6000ConventionalLine.
            if ((ob is Polon6000ConventionalLine) && _AppObject != null && _AppObject.Id == ob.Id)
            {
                _AppObject = ob;
            }
        }

        protected override ToolTip GetToolTip()
        {
            if (_AppObject != null)
            {
                string toolTip = "";

                // The loop number is always shown; the next three text lines are added only when
                // their text is non-empty.
                toolTip = dictionary.Instance[Texts.Name] + ": " + _AppObject.Name + Environment.NewLine +
                dictionary.Instance["Loop number"] + ": " + ((Polon6000ConventionalLine)_AppObject).LoopNb.ToString();

                if (!String.IsNullOrEmpty(((Polon6000ConventionalLine)_AppObject).ActiveText))
                {
                    toolTip += Environment.NewLine + dictionary.Instance["IsConventionalLineActive"] + ": " + ((Polon6000ConventionalLine)_AppObject).ActiveText;
                }

                if (!String.IsNullOrEmpty(((Polon6000ConventionalLine)_AppObject).PreresetTimeText))
                {
                    toolTip += Environment.NewLine + dictionary.Instance["ConventionalLinePreresetTime"] + ": " + ((Polon6000ConventionalLine)_AppObject).PreresetTimeText;
                }

                if (!String.IsNullOrEmpty(((Polon6000ConventionalLine)_AppObject).PreresetText))
                {
                    toolTip += Environment.NewLine + dictionary.Instance["ConventionalLinePrereset"] + ": " + ((Polon6000ConventionalLine)_AppObject).PreresetText;
                }

                // A zone number of 0 or less is omitted; ZoneNb 5, for example, appends "Zone
                // number: 5".
                if (((Polon6000ConventionalLine)_AppObject).ZoneNb > 0)
                {
                    toolTip += Environment.NewLine + dictionary.Instance["Zone number"] + ": " + ((Polon6000ConventionalLine)_AppObject).ZoneNb.ToString();
                }

                return ZonesHelper.GetToolTip(toolTip);
            }

            // Without a bound object the base tooltip is used.
            return base.GetToolTip();
        }

        protected override void InitImages()
        {
            // These are the keys RedrawAction can request, plus noCom.
            bitmapEntries.Add("alarm");
            bitmapEntries.Add("noCom");
            bitmapEntries.Add("test");
            bitmapEntries.Add("damage");
            bitmapEntries.Add("bypass");
            bitmapEntries.Add("normal");
        }
        protected override void RedrawAction()
        {
            // The order is alarm, bypass, damage, test, then normal, so a bypassed line in test
            // mode shows the bypass image.
            if (HasActive(State.alarm))
            {
                SetImageSourceAsync(AlarmImage);
            }
            else if (HasActive(State.bypass))
            {
                SetImageSourceAsync(ObtainImage("bypass"));
            }
            else if (HasActive(State.damage))
            {
                SetImageSourceAsync(ObtainImage("damage"));
            }
            else if (HasActive(State.test))
            {
                SetImageSourceAsync(ObtainImage("test"));
            }
            else
            {
                SetImageSourceAsync(NormalImage);
            }
        }
    }
}
