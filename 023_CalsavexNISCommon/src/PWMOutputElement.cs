/*
 * Puts a PWMOutputControl with a slider and an on/off switch on the map for a PWMOutput. Init
 * refreshes the bound output from the client cache, creates the control and then applies slider
 * and switch restrictions, so the control must exist before the restriction step. Value changes
 * and redraws are queued onto the WPF dispatcher at Background priority rather than touching the
 * control directly. The width and height setters keep the control square by resizing it to the
 * smaller of the two sides.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using DorsaTor.Essential;

using Calsavex.NIS.Common.ClientSide;


namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PWMOutputElement : DeviceElement, ICommandsHidden, IAngleHidden
    {
        public PWMOutputElement() { }
        public PWMOutputElement(PWMOutput pwm)
            : this()
        {
            _AppObject = pwm;
        }

        /// <summary>
        /// The output is re-fetched by Id from ClientSide, so the control shows current values
        /// rather than the deserialized copy. The control is created before
        /// EnableOrDisableSliderAndSwitch because that method dereferences MyControl. base.Init
        /// runs last.
        /// </summary>
        public override void Init(VisualElementInitParameters initParameters)
        {
            appObject = ClientSide.ClientSide.Instance.GetCurrentAppObject(appObject.Id);
            WPFElement = new PWMOutputControl((PWMOutput)appObject);
            EnableOrDisableSliderAndSwitch();
            WPFElement.ToolTip = GetToolTip();
            base.Init(initParameters);
        }

        /// <summary>
        /// Unlike Init, this path reuses the stored output without re-fetching it and applies no
        /// restrictions.
        /// </summary>
        public override void InitForSynopticTable(Canvas canvas)
        {
            WPFElement = new PWMOutputControl((PWMOutput)appObject);
            base.InitForSynopticTable(canvas);
        }

        /// <summary>
        /// In the synoptic table the element gets a fixed size of 100 by 64, placed 12 from the
        /// left. Through the size setters, this resizes the control to 64, the smaller side.
        /// </summary>
        protected override void AdjustSizeForSynopticTable()
        {
            SetWidth = 100;
            SetHeight = 64;
            SetLeft = 12;
        }

        /// <summary>
        /// May be called off the UI thread, so the refresh is queued on the application dispatcher
        /// at Background priority.
        /// </summary>
        public override void ValueChanged(AppObject ob)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
            {
                Refresh(ob);
            }));
        }

        /// <summary>
        /// Does nothing until a control exists. When connected, enabling and applying the on/off
        /// state are queued as two separate Background actions, in that order. When disconnected,
        /// only disabling is queued and the switch position is left as it was.
        /// </summary>
        public override void Redraw()
        {
            if (MyControl != null)
            {
                if (IsConnected)
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                   {
                       Enable(true);
                   }));
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                    {
                        SwitchOnOff(((PWMOutput)appObject).IsOn);
                    }));

                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, (Action)(() =>
                    {
                        Enable(false);
                    }));                   
                }
            }
        }

        private bool IsConnected
        {
            get
            {
                return appObject.IsConnected;
            }
        }

        /// <summary>
        /// Objects that are not a PWMOutput are ignored. The stored object is replaced only when it
        /// is null or not Equals the incoming one, and the control is then refreshed from the
        /// stored object.
        /// </summary>
        private void Refresh(AppObject pwmObject)
        {
            if (pwmObject is PWMOutput)
            {
                if (_AppObject == null || (!_AppObject.Equals(pwmObject)))
                {
                    _AppObject = pwmObject;
                }

                if (MyControl != null)
                {
                    MyControl.Refresh(_AppObject as PWMOutput);
                }
            }
        }

        private void Enable(bool enable)
        {
            if (MyControl != null)
            {
                MyControl.Enable(enable);
            }
        }

        private void SwitchOnOff(bool isOn)
        {
            if (MyControl != null)
            {
                MyControl.SwitchOnOff(isOn);
            }
        }


        [XmlIgnore]
        [IgnoreDataMember]
        public PWMOutputControl MyControl
        {
            get
            {
                return WPFElement as PWMOutputControl;
            }
        }

        /// <summary>
        /// The default height is 155 units relative to DEFAULT_HEIGHT, with a width-to-height ratio
        /// of 1, so the default element is square.
        /// </summary>
        protected override void SetDefaultScale()
        {
            originalScaleY = 155.0d / Calsavex.NIS.Common.ClientSide.Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1;
        }

        protected override double SetWidth
        {
            set
            {
                width = value;
                // The control is resized only when the new width is not larger than the height.
                // For example, width 80 with height 100 calls ChangeSize(80). Width 120 with
                // height 100 leaves the control at its previous size.
                if (WPFElement != null && (width <= height))
                {
                    MyControl.ChangeSize(width);
                }
            }
        }

        protected override double SetHeight
        {
            set
            {
                height = value;
                // Mirrors SetWidth: the control takes the new height only when it does not exceed
                // the current width.
                if (WPFElement != null && (height <= width))
                {
                    MyControl.ChangeSize(height);
                }
            }
        }

        public bool DisableSlider { get; set; }

        public bool DisableSwitch { get; set; }

        /// <summary>
        /// Each flag is true if any restriction returned by ObtainRestrictions has the matching
        /// type. A list with neither type leaves both controls enabled.
        /// </summary>
        private void EnableOrDisableSliderAndSwitch()
        {
            List<Restriction> restrictions = ObtainRestrictions();
            bool disableSlider = restrictions.Exists(x => x.Type == RestrictionType.IsSliderDisabled);
            bool disableSwitch = restrictions.Exists(x => x.Type == RestrictionType.IsSwitchDisabled);
            SetSliderDisabled(disableSlider);
            SetSwitchDisabled(disableSwitch);
        }

        

        /// <summary>
        /// Sets both the control's flag and its visual state, so that later control logic can
        /// honour the flag.
        /// </summary>
        private void SetSliderDisabled (bool disable)
        {
            MyControl.SliderDisabled = disable;
            MyControl.DisableSlider(disable);
        }

        private void SetSwitchDisabled(bool disable)
        {
            MyControl.SwitchDisabled = disable;
            MyControl.DisableSwitch(disable);
        }

        protected override void AdjustSizeAndScale()
        {
            base.AdjustSizeAndScale();
            // After the base sizing, the control is set to the smaller side. For example, 150 wide
            // by 90 high gives ChangeSize(90).
            MyControl.ChangeSize(height <= width ? height : width);
        }
    }
}
