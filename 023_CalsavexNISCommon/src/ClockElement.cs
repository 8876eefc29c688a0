/*
 * Places a clock on a synoptic: Init creates a UserControlClock that refreshes itself from its own
 * timer, and Unload stops that timer.
 */
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    [System.Serializable()]
    public class ClockElement : VisualElement
    {
        public ClockElement()
        {
        }

        public ClockElement(bool generateId) : base(generateId)
        {
        }

        [XmlIgnore(), IgnoreDataMember()]
        public UserControlClock MyClock
        {
            get { return WPFElement as UserControlClock; }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            this.WPFElement = new UserControlClock();
            base.Init(initParameters);
        }

        internal override void Unload()
        {
            // MyClock is null until Init has run, so Unload expects Init to have created the
            // clock.
            MyClock.StopTimer();
        }

        protected override void SetDefaultScale()
        {
            originalScaleY = 160 / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 0.9375;
        }

    }
}
