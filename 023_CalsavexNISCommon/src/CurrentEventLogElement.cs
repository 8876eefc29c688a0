using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Older panel element listing the current logs that pass its filter, newest first. The
    /// server replaces it by an NLogControlElement when it updates old panels.
    /// </summary>
    [Serializable]
    public class CurrentEventLogElement : VisualElement, ILogElement, IAngleHidden
    {
        private const int MaxItemsCount = 200;

        [NonSerialized]
        private ObservableCollection<ILogAdapter> logs = new ObservableCollection<ILogAdapter>();

        public CurrentEventLogElement() { }

        public CurrentEventLogElement(bool generateId) : base(generateId) { }

        public Filter MyFilter { get; set; }

        [XmlIgnore]
        public CtrlEventLog MyControl
        {
            get { return WPFElement as CtrlEventLog; }
        }

        /// <summary>
        /// A copy on the panel shows the same logs as its source.
        /// </summary>
        public void CopyEventLogFrom(CurrentEventLogElement source)
        {
            logs = new ObservableCollection<ILogAdapter>(source.logs ?? new ObservableCollection<ILogAdapter>());
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            if (WPFElement == null)
            {
                WPFElement = new CtrlEventLog();
            }
            if (logs == null)
            {
                logs = new ObservableCollection<ILogAdapter>();
            }
            foreach (LogAdapter log in ClientSide.ClientSide.Instance.CurrentLogs.AsEnumerable)
            {
                OnNewLog(log);
            }
            MyControl.SetLogs(logs);
            base.Init(initParameters);
        }

        public void OnNewLog(ILogAdapter log)
        {
            if (MyFilter != null && !MyFilter.InFilter(log.Log))
            {
                return;
            }
            Tools.DispatcherInvoke(() =>
            {
                logs.Insert(0, log);
                if (logs.Count > MaxItemsCount)
                {
                    logs.RemoveAt(logs.Count - 1);
                }
            });
        }

        public void OnAlarmCommit(ILogAdapter alarm)
        {
            Refresh(alarm.Log.Id);
        }

        public void OnMuteAlarm(ILogAdapter alarm)
        {
        }

        public void OnDamageCommit(Damage damage)
        {
            Refresh(damage.Id);
        }

        private void Refresh(long logId)
        {
            Tools.DispatcherInvoke(() =>
            {
                var log = logs.FirstOrDefault(x => x.Log.Id == logId);
                if (log != null)
                {
                    int index = logs.IndexOf(log);
                    logs.RemoveAt(index);
                    logs.Insert(index, log);
                }
            });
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
