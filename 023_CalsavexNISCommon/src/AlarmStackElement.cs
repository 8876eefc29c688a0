using System;
using System.Xml.Serialization;
using System.Windows.Controls;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Older panel element listing the alarms still waiting for a commit. The server replaces it
    /// by an alarm-only NLogControlElement when it updates old panels.
    /// </summary>
    [Serializable]
    public class AlarmStackElement : VisualElement, IAngleHidden
    {
        public AlarmStackElement() { }

        public AlarmStackElement(bool generateId) : base(generateId) { }

        /// <summary>
        /// The monitor on which an alarm's panel is opened from the stack.
        /// </summary>
        [UserPropertyNumeric("MonitorNb", 1, 6, 1)]
        public int MonitorNb { get; set; }

        [XmlIgnore]
        public CtrlAlarmStack MyControl
        {
            get { return WPFElement as CtrlAlarmStack; }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            if (WPFElement == null)
            {
                WPFElement = new CtrlAlarmStack();
                MyControl.LogList.MouseDoubleClick += (sender, e) =>
                {
                    var alarm = MyControl.LogList.SelectedItem as ILogAdapter;
                    if (alarm != null)
                    {
                        Visualization.Instance.GoToElement(alarm.Log, MonitorNb > 0 ? MonitorNb : 1);
                    }
                };
            }
            MyControl.SetLogs(Visualization.Instance.AlarmList);
            base.Init(initParameters);
        }

        protected override ToolTip GetToolTip()
        {
            return ZonesHelper.GetToolTip(ToString());
        }

        protected override void SetDefaultScale()
        {
            originalScaleY = 400.0 / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1.5;
        }
    }
}
