/*
 * Shows an analog input as a value label with a round indicator, or as the label alone when the
 * indicator is disabled. Init re-reads the bound object from the client by Id, builds an
 * AnalogInputControl with the chosen precision and applies the indicator setting, so values set
 * earlier take effect there; later changes go straight to the live control. Value and connection
 * updates are queued on the WPF dispatcher at Background priority. In full mode the width is split
 * between label and indicator, and the height follows from it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>    
    /// Класс интерактивного элемента "DS sensor" контроллера LANController v4 модуля DS.
    /// </summary>
    [Serializable]
    public class LanControllerV4DsSensorElement : DeviceElement, IHeightHidden, IAngleHidden, ICommandsHidden
    {
        #region Private fields
        /// <summary>
        /// Share of the full width given to the label. The indicator's diameter takes the rest, so
        /// the two fractions sum to 1.
        /// </summary>
        private const double scaleLabel = 0.376984126984127;
        private const double scaleIndicator = 0.623015873015873; // = 1 - scaleLabel
        private bool disableIndicator = false;

        /// <summary>
        /// Passed to the control when it is created, and through SetPrecision whenever it changes.
        /// </summary>
        private int precision = 2;
        #endregion
        #region constructors
        public LanControllerV4DsSensorElement() : base()
        {
        }
        public LanControllerV4DsSensorElement(AnalogInput analogInput) : this()
        {
            this._AppObject = analogInput;
        }
        #endregion
        public override void Init(VisualElementInitParameters initParameters)
        {
            // Swaps the stored object for the client's current instance with the same Id before
            // the control is built, so the control starts from up-to-date data. appObject must
            // already be set here.
            appObject = Calsavex.NIS.Common.ClientSide.ClientSide.Instance.GetCurrentAppObject(appObject.Id); //AppObjectId - объекта, с которым связан элемент
            this.WPFElement = new AnalogInputControl((AnalogInput)appObject, precision);
            this.WPFElement.ToolTip = GetToolTip();
            // Must follow the control's creation, because the indicator is reached through
            // MyControl.
            SetIndicatorDisabled(disableIndicator);
            base.Init(initParameters);
        }

        /// <summary>
        /// Инициализация элемента для синоптической таблицы
        /// </summary>
        /// <param name="canvas">Канва, на которую добавляется элемент</param>
        public override void InitForSynopticTable(System.Windows.Controls.Canvas canvas)
        {
            // Builds its own control from the current appObject, without the refresh or the
            // indicator setting that Init applies.
            this.WPFElement = new AnalogInputControl((AnalogInput)appObject, precision);
            base.InitForSynopticTable(canvas);
        }

        protected override void AdjustSizeForSynopticTable()
        {
            // Fixed table size of 100 by 64. The width goes through SetWidth, so a live control is
            // relaid out.
            SetWidth = 100;
            SetHeight = 64;
        }
        public override void ValueChanged(AppObject ob)
        {
            // The refresh is queued on the application dispatcher, so the control is touched only
            // on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => this.Refresh(ob)));
        }
        public override void Redraw()
        {
            if (this.MyControl != null)
            {
                // Redraw only updates the enabled state from the bound object's connection flag.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => this.Enable(IsConnected)));
            }
        }
        #region Protected methods
        protected override void SetDefaultScale()
        {
            originalScaleY = 81.0 / Calsavex.NIS.Common.ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1.6049382716049383;
        }
        #endregion
        #region Public properties
        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        public AnalogInputControl MyControl { get => this.WPFElement as AnalogInputControl; }

        /// <summary>
        /// Возвращает высоту.
        /// </summary>
        protected override double GetHeight { get => this.WPFElement == null ? this.GetValidHeight(CurrentMode, Width) : this.ControlHeight; }

        /// <summary>
        /// Задаёт ширину.
        /// </summary>
        protected override double SetWidth
        {
            set
            {
                // The stored width feeds ControlWidth and GetValidHeight, and a live control is
                // relaid out at once.
                width = value;

                if (this.WPFElement != null)
                {
                    this.SetControlWidth(width);
                }

            }
        }

        /// <summary>
        /// Задаёт высоту.
        /// </summary>
        protected override double SetHeight
        {
            set
            {
                // Only the stored value changes; the drawn height follows from the width through
                // SetControlWidth.
                height = value;
            }
        }

        [UserPropertyNumeric("Precision", 0, 4, 1)]
        public int Precision
        {
            get { return precision; }
            set
            {
                // Before the control exists this only stores the value; afterwards it also updates
                // the live control.
                precision = value;

                if (this.MyControl != null)
                {
                    this.MyControl.SetPrecision(precision);
                }
            }
        }

        [UserPropertyBoolean("DisableIndicator")]
        public bool DisableIndicator
        {
            get { return disableIndicator; }
            set
            {
                disableIndicator = value;

                if (this.MyControl != null)
                {
                    // CurrentMode already reflects the new flag, so Width is first reset to what
                    // the new mode needs: label width alone, or label plus indicator.
                    this.Width = ControlWidth;
                    this.SetIndicatorDisabled(disableIndicator);
                }
            }
        }
        #endregion
        #region Private methods

        private void SetIndicatorDisabled(bool disable)
        {
            if (disable)
            {
                // Collapsed rather than Hidden, so the indicator takes no layout space.
                this.IndicatorCircle.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.IndicatorCircle.Visibility = System.Windows.Visibility.Visible;
            }
        }

        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        private double ControlWidth
        {
            get
            {
                // Both named modes read the live label and indicator, so the control must exist;
                // any other mode keeps the stored width.
                double newWidth = width;
                switch (CurrentMode)
                {
                    case AnalogInputControlMode.All:
                        newWidth = MyLabel.ValueLabelWidth + IndicatorCircle.IndicatorCircleWidth;
                        break;

                    case AnalogInputControlMode.LabelOnly:
                        newWidth = MyLabel.ValueLabelWidth;
                        break;
                }

                return newWidth;
            }
        }

        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        private double ControlHeight
        {
            get
            {
                // The initial value is returned only when neither case matches. In full mode the
                // height equals the indicator's diameter.
                double newHeight = 157;
                switch (CurrentMode)
                {
                    case AnalogInputControlMode.All:
                        newHeight = IndicatorCircle.IndicatorCircleWidth; //Диаметр индикатора соответствует общей высоте контрола
                        break;

                    case AnalogInputControlMode.LabelOnly:
                        newHeight = MyLabel.ValueLabelHeight;
                        break;
                }

                return newHeight;
            }
        }

        /// <summary>
        /// Задаёт ширину контрола.
        /// </summary>
        /// <param name="value"></param>
        private void SetControlWidth(double value)
        {
            // Example in full mode with width 100: the label gets about 37.7, the indicator
            // diameter about 62.3, and the indicator is shifted right by the label width so the
            // two sit side by side.
            switch (CurrentMode)
            {
                case AnalogInputControlMode.All:
                    MyLabel.ValueLabelWidth = value * scaleLabel;
                    IndicatorCircle.IndicatorCircleWidth = GetValidHeight(CurrentMode, value);
                    SetMarginForIndicator(MyLabel.ValueLabelWidth);
                    break;

                case AnalogInputControlMode.LabelOnly:
                    MyLabel.ValueLabelWidth = value;
                    break;
            }

            this.MyControl.mainGrid.Width = this.Width;
            this.MyControl.mainGrid.Height = this.Height;
        }

        /// <summary>
        /// Определяет корректную высоту контрола в соответствии с текущим режимом контрола и задаваемой шириной.
        /// </summary>
        /// <param name="aInputControlMode"></param>
        /// <param name="width">Задаваемая ширина контрола.</param>
        /// <returns></returns>
        private double GetValidHeight(AnalogInputControlMode aInputControlMode, double width)
        {
            switch (aInputControlMode)
            {
                case AnalogInputControlMode.All:
                    // Full mode gives the indicator share of the width, so width 100 yields a
                    // height of about 62.3.
                    return width * scaleIndicator;

                default://AnalogInputControlMode.LabelOnly
                    // Label-only mode uses the label's own height-to-width ratio.
                    return width * ValueLabel.scaleHeightToWidth;

            }
        }

        /// <summary>
        /// Задаёт отступ слева для индикатора.
        /// </summary>
        /// <param name="size">Отступ слева.</param>
        private void SetMarginForIndicator(double size)
        {
            // A left margin equal to the label width places the indicator just after the label.
            IndicatorCircle.Margin = new Thickness(size, 0, 0, 0);
        }

        protected override void AdjustHeight() { /* не требуется */}
        #endregion
        #region Private properties
        /// <summary>
        /// Connection flag read from the bound object each time Redraw runs.
        /// </summary>
        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        private bool IsConnected => appObject.IsConnected;
        #endregion
        #region Private methods
        private void Refresh(AppObject aInputObject)
        {
            // Non-analog updates are ignored. An equal object keeps the current reference, any
            // other replaces it, and the control is refreshed in both cases.
            if (aInputObject is AnalogInput)
            {
                if (_AppObject == null || !_AppObject.Equals(aInputObject))
                {
                    _AppObject = aInputObject;
                }

                if (this.MyControl != null)
                {
                    this.MyControl.Refresh(_AppObject as AnalogInput);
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
        #endregion
        #region Private properties
        /// <summary>
        /// These reach into the live control and throw a NullReferenceException before the control
        /// exists.
        /// </summary>
        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        private ValueLabel MyLabel => this.MyControl.valueLabel;

        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        private IndicatorCircle IndicatorCircle => this.MyControl.indicatorCircle;

        [XmlIgnore]
        [System.Runtime.Serialization.IgnoreDataMember]
        private AnalogInputControlMode CurrentMode
        {
            // The mode comes only from DisableIndicator: disabled means label only, otherwise
            // label plus indicator.
            get
            {
                if (disableIndicator)
                {
                    return AnalogInputControlMode.LabelOnly;
                }

                return AnalogInputControlMode.All;
            }
        }
        #endregion
        #region Private variables
        private enum AnalogInputControlMode
        {
            All = 0,            
            LabelOnly = 1
        }
        #endregion
    }
}
