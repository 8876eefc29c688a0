/*
 * Shows an analog input on a synoptic as a value label beside a dial indicator, and the user can
 * hide the dial so only the label remains. The element holds the input object, builds an
 * AnalogInputControl in Init, and then sizes its label and IndicatorCircle from the element width.
 * Height therefore follows width rather than being set on its own. Value changes and connection
 * redraws are queued to the WPF dispatcher at Background priority. IndicatorCircle turns a
 * percentage into a dial angle and swings the needle back and forth between two close angles
 * without end.
 */
using Calsavex.NIS.Common.ClientSide;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Utilities;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class AnalogInputElement : DeviceElement, IHeightHidden, IAngleHidden
    {
        /// <summary>
        /// When true the element runs in LabelOnly mode; CurrentMode reads it, and Init and the
        /// DisableIndicator setter apply it to the circle's visibility.
        /// </summary>
        private bool disableIndicator;
        /// <summary>
        /// In All mode the label takes this share of the width and the circle takes the share
        /// below; the two sum to 1, so a width of 200 gives 75.4 for the label and 124.6 for the
        /// circle.
        /// </summary>
        private const double scaleLabel = 0.376984126984127;
        private const double scaleIndicator = 0.623015873015873;
        /// <summary>
        /// Digits after the decimal point passed to the control; 2 unless changed through
        /// Precision.
        /// </summary>
        private int precision = 2;

        public AnalogInputElement()
        {
        }

        public AnalogInputElement(AnalogInput aInput) : this()
        {
            _AppObject = aInput;
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            // The object is re-read by its Id, so appObject must already be set, for example by
            // the AnalogInput constructor, before Init runs.
            this.appObject = ClientSide.ClientSide.Instance.GetCurrentAppObject(this.appObject.Id);
            this.WPFElement = new AnalogInputControl((AnalogInput)this.appObject, this.precision);
            this.WPFElement.ToolTip = this.GetToolTip();
            // The circle's visibility is applied to the freshly built control so it starts in the
            // mode already stored in disableIndicator.
            this.SetIndicatorDisabled(this.disableIndicator);
            base.Init(initParameters);
        }

        public override void InitForSynopticTable(System.Windows.Controls.Canvas canvas)
        {
            // Unlike Init, this uses the stored object as it is and sets neither a tooltip nor the
            // indicator visibility.
            this.WPFElement = new AnalogInputControl((AnalogInput)this.appObject, this.precision);
            base.InitForSynopticTable(canvas);
        }

        protected override void AdjustSizeForSynopticTable()
        {
            this.SetWidth = 100;
            this.SetHeight = 64;
        }

        public override void ValueChanged(AppObject ob)
        {
            // The stored object and the control are only touched inside the queued action, which
            // runs on the UI thread whatever thread raised the change.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() =>
            {
                this.Refresh(ob);
            }));
        }

        public override void Redraw()
        {
            // Nothing is redrawn until Init or InitForSynopticTable has built the control;
            // IsConnected is read when the queued action runs, not when Redraw is called.
            if (this.MyControl != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() =>
                {
                    this.Enable(this.IsConnected);
                }));
            }
        }

        [XmlIgnore(), IgnoreDataMember()]
        public AnalogInputControl MyControl
        {
            get { return this.WPFElement as AnalogInputControl; }
        }

        protected override void SetDefaultScale()
        {
            originalScaleY = 81 / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1.6049382716049383;
        }

        protected override double SetWidth
        {
            set
            {
                // The width is stored even when there is no control yet; the label and circle are
                // only resized once WPFElement exists.
                this.width = value;
                if (this.WPFElement != null)
                {
                    this.SetControlWidth(this.width);
                }
            }
        }

        protected override double GetHeight
        {
            get
            {
                // Without a control the height is derived from the width: a width of 100 gives
                // about 62.3 in All mode and 40 in LabelOnly mode.
                if (this.WPFElement == null)
                {
                    return this.GetValidHeight(this.CurrentMode, this.Width);
                }
                return this.ControlHeight;
            }
        }

        protected override double SetHeight
        {
            set
            {
                // Only the field is stored; the control's height comes from the width through
                // SetControlWidth, and AdjustHeight does nothing.
                this.height = value;
            }
        }

        [UserPropertyNumeric("Precision", 0, 4, 1, null)]
        public int Precision
        {
            get
            {
                return this.precision;
            }
            set
            {
                this.precision = value;
                if (this.MyControl != null)
                {
                    this.MyControl.SetPrecision(this.precision);
                }
            }
        }

        [UserPropertyBoolean("DisableIndicator")]
        public bool DisableIndicator
        {
            get
            {
                return this.disableIndicator;
            }
            set
            {
                this.disableIndicator = value;
                if (this.MyControl != null)
                {
                    // This runs after the flag changes, so ControlWidth is measured in the new
                    // mode but from the old part sizes: turning the indicator off keeps just the
                    // label's width, and turning it on adds the circle's width to it.
                    this.Width = this.ControlWidth;
                    this.SetIndicatorDisabled(this.disableIndicator);
                }
            }
        }

        /// <summary>
        /// Collapsed takes the circle out of layout rather than only hiding it.
        /// </summary>
        private void SetIndicatorDisabled(bool disable)
        {
            if (disable)
            {
                this.IndicatorCircle.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }
            this.IndicatorCircle.Visibility = System.Windows.Visibility.Visible;
        }

        [XmlIgnore(), IgnoreDataMember()]
        private double ControlWidth
        {
            get
            {
                // The stored width is only a starting value; both modes replace it with the
                // current width of the visible parts.
                double controlWidth = this.width;
                switch (this.CurrentMode)
                {
                    case AnalogInputControlMode.All:
                        controlWidth = this.MyLabel.ValueLabelWidth + this.IndicatorCircle.IndicatorCircleWidth;
                        break;
                    case AnalogInputControlMode.LabelOnly:
                        controlWidth = this.MyLabel.ValueLabelWidth;
                        break;
                }
                return controlWidth;
            }
        }

        [XmlIgnore(), IgnoreDataMember()]
        private double ControlHeight
        {
            get
            {
                // In All mode the circle's width serves as the control height; in LabelOnly mode
                // the label's height is used.
                double controlHeight = 157;
                switch (this.CurrentMode)
                {
                    case AnalogInputControlMode.All:
                        controlHeight = this.IndicatorCircle.IndicatorCircleWidth;
                        break;
                    case AnalogInputControlMode.LabelOnly:
                        controlHeight = this.MyLabel.ValueLabelHeight;
                        break;
                }
                return controlHeight;
            }
        }

        /// <summary>
        /// In All mode value is split between label and circle; in LabelOnly mode it all goes to
        /// the label. The grid is then sized from the element's Width and Height. Example: 200 in
        /// All mode sets the label to 75.4, the circle to 124.6 and the circle's left margin to
        /// 75.4.
        /// </summary>
        private void SetControlWidth(double value)
        {
            switch (this.CurrentMode)
            {
                case AnalogInputControlMode.All:
                    this.MyLabel.ValueLabelWidth = value * scaleLabel;
                    this.IndicatorCircle.IndicatorCircleWidth = this.GetValidHeight(this.CurrentMode, value);
                    // A left margin equal to the label width places the circle to the right of the
                    // label inside the grid.
                    this.SetMarginForIndicator(this.MyLabel.ValueLabelWidth);
                    break;
                case AnalogInputControlMode.LabelOnly:
                    this.MyLabel.ValueLabelWidth = value;
                    break;
            }
            this.MyControl.mainGrid.Width = this.Width;
            this.MyControl.mainGrid.Height = this.Height;
        }

        /// <summary>
        /// GetHeight and SetControlWidth both call this, so the height computed without a control
        /// matches the circle size the control would get.
        /// </summary>
        private double GetValidHeight(AnalogInputControlMode aInputControlMode, double width)
        {
            if (aInputControlMode == AnalogInputControlMode.All)
            {
                return width * scaleIndicator;
            }
            return width * ValueLabel.scaleHeightToWidth;
        }

        private void SetMarginForIndicator(double size)
        {
            this.IndicatorCircle.Margin = new Thickness(size, 0, 0, 0);
        }

        protected override void AdjustHeight()
        {
        }

        [XmlIgnore(), IgnoreDataMember()]
        private bool IsConnected
        {
            get { return this.appObject.IsConnected; }
        }

        /// <summary>
        /// Only AnalogInput objects are handled and anything else is ignored. The stored object is
        /// replaced only when it differs by Equals, but the control is refreshed either way.
        /// </summary>
        private void Refresh(AppObject aInputObject)
        {
            if (aInputObject is AnalogInput)
            {
                if (this._AppObject == null || !this._AppObject.Equals(aInputObject))
                {
                    this._AppObject = aInputObject;
                }
                if (this.MyControl != null)
                {
                    this.MyControl.Refresh(this._AppObject as AnalogInput);
                }
            }
        }

        private void Enable(bool enable)
        {
            if (this.MyControl != null)
            {
                this.MyControl.Enable(enable);
            }
        }

        /// <summary>
        /// This and IndicatorCircle dereference MyControl, so they must only be used once the
        /// control exists.
        /// </summary>
        [XmlIgnore(), IgnoreDataMember()]
        private ValueLabel MyLabel
        {
            get { return this.MyControl.valueLabel; }
        }

        [XmlIgnore(), IgnoreDataMember()]
        private IndicatorCircle IndicatorCircle
        {
            get { return this.MyControl.indicatorCircle; }
        }

        [XmlIgnore(), IgnoreDataMember()]
        private AnalogInputControlMode CurrentMode
        {
            // The mode comes from disableIndicator alone, so it changes the moment the flag is
            // set.
            get
            {
                if (this.disableIndicator)
                {
                    return AnalogInputControlMode.LabelOnly;
                }
                return AnalogInputControlMode.All;
            }
        }

        private enum AnalogInputControlMode
        {
            All = 0,
            LabelOnly = 1,
        }
    }

    public partial class IndicatorCircle : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Last angles sent to the animation; MoveIndicator skips restarting it when neither one
        /// changes.
        /// </summary>
        private double lastAngle;
        private ImageSource online;
        private ImageSource offline;
        private double lastAngleForAnimation;

        public IndicatorCircle()
        {
            InitializeComponent();
            this.online = (ImageSource)this.Resources["onlineSource"];
            this.offline = (ImageSource)this.Resources["offlineSource"];
        }

        /// <summary>
        /// Maps 0 to 100 percent onto a 270-degree span: 0 gives -135.3 and 100 gives 134.7 for the
        /// needle. The animation target at the same percent sits 0.6 degrees higher, so the needle
        /// swings slightly around its position.
        /// </summary>
        public void MoveIndicator(double anglePercent, double anglePercentForAnimation)
        {
            double angle = 2.7 * anglePercent - 135.3;
            double angleForAnimation = 2.7 * anglePercentForAnimation - 134.7;
            if (angle != this.lastAngle || angleForAnimation != this.lastAngleForAnimation)
            {
                this.IndicatorBeginAnimation(angle, angleForAnimation, new Duration(System.TimeSpan.FromMilliseconds(150.0)));
                this.lastAngle = angle;
                this.lastAngleForAnimation = angleForAnimation;
            }
        }

        private void IndicatorBeginAnimation(double angle, double angleForAnimation, Duration duration)
        {
            // AutoReverse with Forever moves the needle from angle to angleForAnimation and back,
            // 150 ms each way, without end. SnapshotAndReplace takes over any running rotation
            // from its current angle.
            System.Windows.Media.Animation.DoubleAnimation doubleAnimation = new System.Windows.Media.Animation.DoubleAnimation(angle, angleForAnimation, duration) { AutoReverse = true, RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever };

            this.rotateTranform.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty, doubleAnimation, System.Windows.Media.Animation.HandoffBehavior.SnapshotAndReplace);
        }

        public void Enable(bool enable)
        {
            // Opacity 0 hides the needle, cover and unit but keeps them in layout, so the
            // control's size does not change when the connection drops.
            this.imgBackground.ImageSource = enable ? this.online : this.offline;
            this.arrow.Opacity = enable ? 1 : 0;
            this.cover.Opacity = enable ? 1 : 0;
            this.unit.Opacity = enable ? 1 : 0;
        }

        public double IndicatorCircleWidth
        {
            get
            {
                // This viewbox width is what SetControlWidth sets and what the element reads back
                // as the circle width and, in All mode, as the control height.
                return this.ViewboxIndicatorCircle.Width;
            }
            set
            {
                this.ViewboxIndicatorCircle.Width = value;
            }
        }
    }
}
