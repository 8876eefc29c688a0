/*
 * Shows one analog input as a WPF AnalogInputControl: a value label, optionally followed by a
 * round indicator. Init reloads the current input from ClientSide and builds the control. After
 * that, ValueChanged and Redraw post Refresh and Enable to the UI dispatcher. Sizing is driven by
 * width alone: SetControlWidth splits it between label and circle according to CurrentMode, and
 * GetHeight derives height from width or from the control's parts. Precision and DisableIndicator
 * live in fields, so a value set before a control exists is kept and applied once one does.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using System.Runtime.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LanControllerV4I2CSensorElement : DeviceElement, IHeightHidden, IAngleHidden, ICommandsHidden
    {
        #region Fields

        /// <summary>
        /// Decimal places passed to the control when it is built and on every Precision change.
        /// Kept here so a value set before Init is not lost.
        /// </summary>
        private int precision = 2;
        /// <summary>
        /// Backs DisableIndicator and alone decides CurrentMode: true selects LabelOnly, false
        /// selects All.
        /// </summary>
        private bool disableIndicator = false;
        /// <summary>
        /// Layout variant of the control. It is derived from disableIndicator rather than stored.
        /// </summary>
        private enum AnalogInputControlMode 
        {
            /// <summary>
            /// Все компоненты контрола видны
            /// </summary>
            All, 
            /// <summary>
            /// Скрыто индикатор. Показывается только label
            /// </summary>
            LabelOnly
        }

        /// <summary>
        /// Share of the total width given to the value label in All mode. Together with
        /// scaleIndicator it sums to 1, so width 100 gives a label of about 37.7 and a circle of
        /// about 62.3.
        /// </summary>
        private const double scaleLabel = 0.376984126984127;
        /// <summary>
        /// Share of the total width used as the circle's width in All mode. GetValidHeight uses the
        /// same product as the height, since the circle's height follows its width.
        /// </summary>
        private const double scaleIndicator = 0.623015873015873;
        
        #endregion Fields

        #region Constructor

        public LanControllerV4I2CSensorElement() : base() { }
        /// <summary>
        /// Stores the input without reading it from ClientSide; Init later replaces it with the
        /// current instance that has the same Id.
        /// </summary>
        public LanControllerV4I2CSensorElement(AnalogInput analogInput) : base() 
        {
            _AppObject = analogInput;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Order matters here. The control must exist before SetIndicatorDisabled, because
        /// IndicatorCircle is read through MyControl. The base Init runs only after the control,
        /// tooltip and indicator state are set.
        /// </summary>
        public override void Init(VisualElementInitParameters initParameters)
        {
            // Swaps the stored object for the instance ClientSide currently holds under the same
            // Id, so the control is built from current data.
            appObject = ClientSide.ClientSide.Instance.GetCurrentAppObject(appObject.Id);
            WPFElement = new AnalogInputControl((AnalogInput)appObject, precision);
            WPFElement.ToolTip = GetToolTip();
            SetIndicatorDisabled(disableIndicator);
            base.Init(initParameters);
        }

        /// <summary>
        /// Builds a control for the synoptic table without reloading the input and without applying
        /// the tooltip and indicator state that Init sets.
        /// </summary>
        public override void InitForSynopticTable(Canvas canvas)
        {
            WPFElement = new AnalogInputControl((AnalogInput)appObject, precision);
            base.InitForSynopticTable(canvas);
        }

        /// <summary>
        /// Fixed 100 by 64 size for the synoptic table. The width setter resizes the control's
        /// parts immediately if a control exists.
        /// </summary>
        protected override void AdjustSizeForSynopticTable()
        {
            SetWidth = 100;
            SetHeight = 64;
        }
        
        /// <summary>
        /// May be called off the UI thread. Refresh is posted to the application dispatcher at
        /// Background priority, so WPF objects are touched only on their own thread.
        /// </summary>
        public override void ValueChanged(AppObject ob)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Refresh(ob)));
        }

        /// <summary>
        /// Does nothing before a control exists; otherwise it posts Enable to the UI dispatcher.
        /// </summary>
        public override void Redraw()
        {
            if (MyControl != null)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => Enable(IsConnected)));
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// WPFElement typed as AnalogInputControl. It is null before Init or InitForSynopticTable,
        /// and also null if WPFElement holds another type.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public AnalogInputControl MyControl 
        {
            get 
            {
                return WPFElement as AnalogInputControl;
            }
        }

        /// <summary>
        /// Default height is 81 units out of Visualization.DEFAULT_HEIGHT. The width is 130/81 of
        /// that, about 1.6 times the height.
        /// </summary>
        protected override void SetDefaultScale() 
        {
            originalScaleY = 81.0f / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 130/81.0;
        }
        
        /// <summary>
        /// Ширина Контрола, с учетом ширины Label(ValueLabel) и IndicatorCircle
        /// </summary>
        protected override double SetWidth
        {
            set
            {
                // The width is stored even without a control. The parts are resized only once
                // WPFElement exists.
                width = value;
                if (WPFElement != null) 
                {
                    SetControlWidth(width);
                }
            }
        }
        /// <summary>
        /// Before a control exists, height is computed from Width for the current mode; for
        /// example, Width 100 in All mode gives about 62.3. Afterwards it is read from the circle
        /// or label actually shown.
        /// </summary>
        protected override double GetHeight
        {
            get
            {
                return WPFElement == null ? GetValidHeight(CurrentMode, Width) : ControlHeight;
            }
        }
        /// <summary>
        /// Only stores the value and does not resize the control, because the visible height
        /// follows from the width.
        /// </summary>
        protected override double SetHeight
        {
            set
            {
                height = value;
            }
        }

        [UserPropertyNumeric("Precision",0,4,1)]
        public int Precision 
        {
            get { return precision; } 
            set 
            {
                // Stored first, then pushed into the control if one exists; otherwise Init passes
                // the stored value to the new control.
                precision = value;
                if (MyControl != null)
                {
                    MyControl.SetPrecision(precision);
                }
            }
        }
        [UserPropertyBoolean("DisableIndicator")]
        public bool DisableIndicator
        {
            get { return disableIndicator; }
            set
            {
                // The field is set first so that ControlWidth and SetIndicatorDisabled see the new
                // mode. Width is then rebuilt from the current parts: turning the indicator off
                // collapses Width to the label's width alone, and turning it on adds the circle's
                // width back.
                disableIndicator = value;
                if (MyControl != null)
                {
                    Width = ControlWidth;
                    SetIndicatorDisabled(disableIndicator);
                }
            }
        }
        
        /// <summary>
        /// Uses Collapsed rather than Hidden, so the circle takes no layout space. Needs a control,
        /// since IndicatorCircle dereferences MyControl.
        /// </summary>
        private void SetIndicatorDisabled(bool disable) 
        {
            IndicatorCircle.Visibility = disable?Visibility.Collapsed:Visibility.Visible;
        }

        /// <summary>
        /// Высота круга для индикации предопределяется его шириной
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        private double ControlWidth 
        {
            // Rebuilds the total width from the parts now in the control: label plus circle in All
            // mode, label only in LabelOnly. Needs a control.
            get 
            {
                double value = width;
                switch (CurrentMode) 
                {
                   case AnalogInputControlMode.All:
                        value = MyLabel.ValueLabelWidth + IndicatorCircle.IndicatorCircleWidth;
                        break;
                   case AnalogInputControlMode.LabelOnly:
                        value = MyLabel.ValueLabelWidth;
                        break;
                }
                return value;
            }
        }
        [XmlIgnore]
        [IgnoreDataMember]
        private double ControlHeight
        {
            // In All mode the circle's width serves as the height; in LabelOnly mode the label's
            // height is used.
            get
            {
                double value = 157;
                switch (CurrentMode)
                {
                    case AnalogInputControlMode.All:
                        value = IndicatorCircle.IndicatorCircleWidth;
                        break;
                    case AnalogInputControlMode.LabelOnly:
                        value = MyLabel.ValueLabelHeight;
                        break;
                }
                return value;
            }
        }
        /// <summary>
        /// In All mode, width 200 gives a label of about 75.4, a circle about 124.6 wide, and a
        /// left margin of 75.4 that places the circle just right of the label. The grid is then
        /// sized from the base Width and Height.
        /// </summary>
        private void SetControlWidth(double value)
        {
            switch (CurrentMode)
            {
                case AnalogInputControlMode.All:
                    MyLabel.ValueLabelWidth = value * scaleLabel;
                    IndicatorCircle.IndicatorCircleWidth = GetValidHeight(CurrentMode, value);
                    SetMarginForIndicator(MyLabel.ValueLabelWidth);
                    break;
                case AnalogInputControlMode.LabelOnly:
                    MyLabel.ValueLabelWidth = value; ;
                    break;
            }
            MyControl.mainGrid.Width = Width;
            MyControl.mainGrid.Height = Height;
        }
        /// <summary>
        /// Height for a given width: the circle share in All mode, or the label's own ratio in
        /// LabelOnly. It takes mode and width as arguments so GetHeight can call it before a
        /// control exists.
        /// </summary>
        private double GetValidHeight(AnalogInputControlMode aInputControlMode, double width) 
        {
            return aInputControlMode == AnalogInputControlMode.All ? 
                width * scaleIndicator : 
                width * ValueLabel.scaleHeightToWidth;
        }
        /// <summary>
        /// Offsets the circle from the left by the label width; the top, right and bottom margins
        /// are zero.
        /// </summary>
        private void SetMarginForIndicator(double size) 
        {
            IndicatorCircle.Margin = new Thickness(size, 0, 0, 0);
        }

        protected override void AdjustHeight()
        {
            // because height depends on width
        }

        /// <summary>
        /// Evaluated inside the action Redraw posts, so it reflects the connection state when the
        /// dispatcher runs the action, not when Redraw was called.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        private bool IsConnected
        {
            get
            {
                return appObject.IsConnected;
            }
        }

        /// <summary>
        /// Ignores anything but an AnalogInput, including null. An object that differs per Equals
        /// replaces the stored one; in both cases the control is then refreshed from the stored
        /// object.
        /// </summary>
        private void Refresh(AppObject aInputObject)
        {
            if (aInputObject is AnalogInput)
            {
                if (_AppObject == null || !_AppObject.Equals(aInputObject))
                {
                    _AppObject = aInputObject;
                }
                
                if (MyControl != null)
                {
                    MyControl.Refresh(_AppObject as AnalogInput);
                }
            }
        }

        /// <summary>
        /// The control is checked again here because this runs later on the dispatcher.
        /// </summary>
        private void Enable(bool enable)
        {
            if (MyControl != null)
            {
                MyControl.Enable(enable);
            }
        }

        /// <summary>
        /// Named part of the control. Reading it with no control throws, so callers must check
        /// MyControl first or run after Init.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        private ValueLabel MyLabel
        {
            get
            {
                return MyControl.valueLabel;
            }
        }
        /// <summary>
        /// Same precondition as MyLabel: a control must exist.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        private IndicatorCircle IndicatorCircle
        {
            get
            {
                return MyControl.indicatorCircle;
            }
        }

        /// <summary>
        /// Derived from disableIndicator on every read, so it changes as soon as the field does.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        private AnalogInputControlMode CurrentMode
        {
            get
            {
                return disableIndicator ? AnalogInputControlMode.LabelOnly : AnalogInputControlMode.All;
            }
        }

        #endregion Properties
    }
}
