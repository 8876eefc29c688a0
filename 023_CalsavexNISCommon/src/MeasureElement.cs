using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using Calsavex.NIS.Common.Essential.MeasureData;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Panel element that lists the current measurements (value, unit, colour against the limits)
    /// of one measuring device. Where the user's restriction allows it, a list below lets the
    /// operator switch between the measuring devices named by the restriction.
    /// </summary>
    [Serializable]
    public class MeasureElement : DeviceElement, IAngleHidden, ICommandsHidden
    {
        [NonSerialized]
        private ObservableCollection<MeasureResult> measurements;

        [NonSerialized]
        private ObjectsFilter measureSelectionFilter;

        [NonSerialized]
        private bool ignoreSelectionChanged;

        public MeasureElement() : base() { }

        public MeasureElement(bool generateId) : base(generateId) { }

        [XmlIgnore]
        public MeasureElementControl MyControl
        {
            get { return WPFElement as MeasureElementControl; }
        }

        /// <summary>
        /// Id of the measuring device shown.
        /// </summary>
        public long MeasureId { get; set; }

        [XmlIgnore]
        [UserPropertyAppObjects("Measure data", typeof(IMeasurment))]
        public long _MeasureId
        {
            get { return MeasureId; }
            set
            {
                MeasureId = value;
                _AppObject = ClientSide.ClientSide.Instance.GetCurrentAppObject(value);
                RefreshFromDevice();
            }
        }

        /// <summary>
        /// Whether the operator may switch devices; the server turns it into the user's
        /// MeasureElementsFilter restriction with MeasureIds.
        /// </summary>
        public bool EnableMeasureSelection { get; set; }

        /// <summary>
        /// The measuring devices offered for switching.
        /// </summary>
        public List<long> MeasureIds { get; set; } = new List<long>();

        public override void Init(VisualElementInitParameters initParameters)
        {
            SetMeasureSelectionFilter();
            WPFElementInitialization();
            base.Init(initParameters);
            InitMeasureSelectionCombobox();
            if (MeasureId > 0)
            {
                _AppObject = ClientSide.ClientSide.Instance.GetCurrentAppObject(MeasureId);
            }
            RefreshFromDevice();
        }

        protected override void WPFElementInitialization()
        {
            measurements = new ObservableCollection<MeasureResult>();
            var control = new MeasureElementControl();
            control.InitControl(measurements);
            control.MeasureSelectionCombobox.SelectionChanged += MeasureSelectionCombobox_SelectionChanged;
            WPFElement = control;
        }

        private void SetMeasureSelectionFilter()
        {
            var restriction = ObtainRestrictions().FirstOrDefault(x => x.Type == RestrictionType.MeasureElementsFilter);
            measureSelectionFilter = restriction != null ? restriction.Value as ObjectsFilter : new ObjectsFilter();
        }

        private void InitMeasureSelectionCombobox()
        {
            var combobox = MyControl.MeasureSelectionCombobox;
            bool enabled = measureSelectionFilter != null && measureSelectionFilter.UseFilter;
            combobox.Visibility = enabled ? Visibility.Visible : Visibility.Collapsed;
            combobox.Items.Clear();
            if (!enabled)
            {
                return;
            }
            foreach (var appObject in ClientSide.ClientSide.Instance.CurrentAppObjects.Where(x => x is IMeasurment))
            {
                if (measureSelectionFilter.ObjectsIds.Contains(appObject.Id))
                {
                    combobox.Items.Add(appObject);
                }
            }
            combobox.DisplayMemberPath = "Name";
            combobox.SelectedValuePath = "Id";
            ignoreSelectionChanged = true;
            combobox.SelectedValue = MeasureId;
            ignoreSelectionChanged = false;
        }

        private void MeasureSelectionCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!ignoreSelectionChanged && MyControl.MeasureSelectionCombobox.SelectedValue != null)
            {
                _MeasureId = (long)MyControl.MeasureSelectionCombobox.SelectedValue;
            }
        }

        private void RefreshFromDevice()
        {
            var device = appObject as IMeasurment;
            RefreshMeasurments(device != null ? device.ActualMeasureData : null);
        }

        /// <summary>
        /// Shows the given measurements; nothing is listed for a missing, disconnected or
        /// unlicensed device, and the reason is shown instead.
        /// </summary>
        internal void RefreshMeasurments(List<MeasureResult> data)
        {
            if (MyControl == null)
            {
                return;
            }
            Tools.DispatcherBeginInvoke(() =>
            {
                var device = appObject as IMeasurment;
                MyControl.txtBlockElementName.Text = appObject != null ? appObject.Name : "";
                measurements.Clear();
                string result = "";
                if (device == null)
                {
                    result = Translation.dictionary.Instance["None"];
                }
                else if (device.IsLicenseExpired)
                {
                    result = Translation.dictionary.Instance["No license"];
                }
                else if (!device.IsConnected)
                {
                    result = Translation.dictionary.Instance["No connection"];
                }
                else if (data != null)
                {
                    foreach (var measure in data.OrderBy(x => x.Name))
                    {
                        measurements.Add(measure);
                    }
                }
                MyControl.CanMeasure = measurements.Count > 0;
                MyControl.ResultText = result;
                MyControl.spNone.Visibility = measurements.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        internal void LicenseChanged()
        {
            RefreshFromDevice();
        }

        public override void Redraw()
        {
            RefreshFromDevice();
        }

        public override void DevChanged(AppObject ob)
        {
            if (appObject != null && ob != null && appObject.Id == ob.Id)
            {
                _AppObject = ob;
                RefreshFromDevice();
            }
        }

        public override bool ElementIsOwnedOfDevice(AppObject ob)
        {
            // The element shows one device among several, so deleting a device never removes it.
            return false;
        }

        protected override ToolTip GetToolTip()
        {
            return ZonesHelper.GetToolTip(ToString());
        }

        protected override void SetDefaultScale()
        {
            originalScaleY = 300.0 / ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1;
        }

        public override string ToString()
        {
            return String.Format("{0} {1}", TranslatedTypeName, SequenceNumber);
        }

        public override string TranslatedTypeName
        {
            get { return VisualElementTools.ObtainTranslatedTypeName(GetType()); }
        }
    }
}
