/*
 * Places one element on a panel's canvas, sizes and positions it, and runs its border-based
 * editing. Init takes the panels from the init parameters, numbers the element, adds it to the
 * canvas, and then sets size, position, rotation and opacity, either from stored canvas fractions
 * or from default proportions. In edit mode a near-transparent Border sits over the element. The
 * Border's brush colour records the selection state, and its mouse handlers drive the panel's
 * DoMove and DoResize flags. Every absolute coordinate passes through guards that keep the element
 * inside the canvas. Per-user restrictions decide hiding, password prompts and related
 * permissions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using Calsavex.NIS.Common.ClientSide;
using DorsaTor.Essential;
using Point = System.Windows.Point;
using Calsavex.NIS.Common.Entities;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Common
{
    // Base element for panel drawings. The XmlInclude list names the derived types that
    // XmlSerializer must accept when a VisualElement-typed value actually holds a subclass; a
    // subclass left off this list cannot be written or read through such a reference. Fields
    // marked NonSerialized hold live WPF and panel objects and are skipped by formatter-based
    // serialization, so they are empty after a load until Init or one of the other init methods
    // fills them.
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(AlarmButtonElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AlarmStackElement))]
    [System.Xml.Serialization.XmlInclude(typeof(NLogControlElement))]
    [System.Xml.Serialization.XmlInclude(typeof(CentralElement))]
    [System.Xml.Serialization.XmlInclude(typeof(CurrentEventLogElement))]
    [System.Xml.Serialization.XmlInclude(typeof(DisplayElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ScheduleDetectorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(DetectorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(KantechDetectorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(KantechRestDetectorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(DoorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(KantechDoorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(KantechRestDoorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(KaDeDoorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(RelayElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireDetector6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(ROP6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(FireACR6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(FireADC6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(FireInput6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(FireLinear6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(FireOutput6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(FireSignalling6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(FireModule6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(FireDetectorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireCentralElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireOutputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireInputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireLinearElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireSignallingElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireTSRElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ROPElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireACRElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FireADCElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ZoneElement))]
    [System.Xml.Serialization.XmlInclude(typeof(PlayElement))]
    [System.Xml.Serialization.XmlInclude(typeof(MultiVideoDisplay))]
    [System.Xml.Serialization.XmlInclude(typeof(Polon4900))]
    [System.Xml.Serialization.XmlInclude(typeof(PTZControlElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ReactionButtonElement))]
    [System.Xml.Serialization.XmlInclude(typeof(Input))]
    [System.Xml.Serialization.XmlInclude(typeof(InputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(LabelElement))]
    [System.Xml.Serialization.XmlInclude(typeof(OutputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(PictureElement))]
    [System.Xml.Serialization.XmlInclude(typeof(PhotoElement))]
    [System.Xml.Serialization.XmlInclude(typeof(TextElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ControlerElement))]
    [System.Xml.Serialization.XmlInclude(typeof(KaDeControlerElement))]
    [System.Xml.Serialization.XmlInclude(typeof(PartitionElement))]
    [System.Xml.Serialization.XmlInclude(typeof(KantechPartitionElement))]
    [System.Xml.Serialization.XmlInclude(typeof(KantechRestPartitionElement))]
    [System.Xml.Serialization.XmlInclude(typeof(StreamElement))]
    [System.Xml.Serialization.XmlInclude(typeof(Log))]
    [System.Xml.Serialization.XmlInclude(typeof(AppLog))]
    [System.Xml.Serialization.XmlInclude(typeof(UserLog))]
    [System.Xml.Serialization.XmlInclude(typeof(CommandOutputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SiemensDetectorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SiemensPartitionElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SiemensDoorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(GalaxyGroupElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AnalogInputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(IntegraDoorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(IPPowerSocketElement))]
    [System.Xml.Serialization.XmlInclude(typeof(MPDUSocketElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SocketElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SocketElementMpdu))]
    [System.Xml.Serialization.XmlInclude(typeof(PWMOutputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(IntegraPartitionElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AssaControllerElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AssaDoorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AssaInputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AssaAlarmSystemElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AssaAlarmAreaElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AssaAlarmSectionElement))]
    [System.Xml.Serialization.XmlInclude(typeof(HartmannElement))]
    [System.Xml.Serialization.XmlInclude(typeof(HartmannKeyElement))]
    [System.Xml.Serialization.XmlInclude(typeof(NavigationPointElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VirtualZone))]
    [System.Xml.Serialization.XmlInclude(typeof(GalaxyDCMModuleElement))]
    [System.Xml.Serialization.XmlInclude(typeof(GalaxyDCMReaderElement))]
    [System.Xml.Serialization.XmlInclude(typeof(GalaxyRioElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ClockElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SynopticTableElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VariableElement))]
    [System.Xml.Serialization.XmlInclude(typeof(DscNeoDetectorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(GalaxyKeypadElement))]
    [System.Xml.Serialization.XmlInclude(typeof(PartitionDscNeoElement))]
    [System.Xml.Serialization.XmlInclude(typeof(StentofonCentralElement))]
    [System.Xml.Serialization.XmlInclude(typeof(StentofonStationElement))]
    [System.Xml.Serialization.XmlInclude(typeof(StentofonNodeElement))]
    [System.Xml.Serialization.XmlInclude(typeof(StentofonCallRequestsElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ReaderElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VAlertLineElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VAlertSensorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SimpleCentralElement))]
    [System.Xml.Serialization.XmlInclude(typeof(CaltetoDoorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(InteractiveLine6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(ConventionalLine6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(NotExistedDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(Node6000Element))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaAreaElement))]
    [System.Xml.Serialization.XmlInclude(typeof(V1000InputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(MPDUSocketInputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(LanControllerV4InputDigitalElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaCentralUnitDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaMonitoringUnitDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaExpanderDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaDetectorFLADeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaDetectorFLGDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaSectorDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaInputDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaOutputDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(VaryaRelayDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaCentralUnitDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaMonitoringUnitDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaExpanderDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaDetectorFLADeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaDetectorFLGDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaSectorDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(Calsavex.NIS.Common.Essential.Visualization.VisualElements.ImageDeviceElement.ObvariaInputDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaOutputDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaRelayDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ObvariaAreaElement))]
    [System.Xml.Serialization.XmlInclude(typeof(UsersElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AmbientZoneElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AmbientAudioInputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AmbientDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AmbientServerElement))]
    [System.Xml.Serialization.XmlInclude(typeof(TriggerButtonElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomNismLocationDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomNISMServerDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomNismBuildingDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomNismFloorDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomNismCorridorDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomNismRoomDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomNismBedDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomNISMToiletDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomUniteDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomUnitePhoneDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(AscomUnitePhoneGroupDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(BellarelDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(BellarelOutputDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(BellarelSensorDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(BellarelCentralElement))]
    [System.Xml.Serialization.XmlInclude(typeof(CDGDetectorDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(FirePZBElement))]
    [System.Xml.Serialization.XmlInclude(typeof(CDGInputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(CDGOutputElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ListecSensorDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ListecCentralDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ListecLineDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(ListecZoneElement))]
    [System.Xml.Serialization.XmlInclude(typeof(MeasureElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SaikKeyElement))]
    [System.Xml.Serialization.XmlInclude(typeof(SaikDeviceElement))]
    [System.Xml.Serialization.XmlInclude(typeof(LanControllerV4DsSensorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(LanControllerV4I2CSensorElement))]
    [System.Xml.Serialization.XmlInclude(typeof(LanControllerOutputElement))]
    public class VisualElement : BindableBase, IComparable, ICloneable, IIdentifiable
    {
        /// <summary>
        /// Hosting panel, set by Init, InitForVideoReplayWindow or SetShownPanel; its
        /// LVisualElements list is used for selection, numbering and deletion.
        /// </summary>
        [NonSerialized]
        protected ShownPanel parentShownPanel;
        /// <summary>
        /// Supplies InEditMode, the DoMove/DoResize flags and the selected and highlighted lists
        /// read by the border handlers.
        /// </summary>
        [NonSerialized]
        protected EditedShownPanel editedShownPanel;
        [NonSerialized]
        private FrameworkElement frameworkElement;
        /// <summary>
        /// Canvas the element was added to. Every bounds check, relative conversion and border
        /// insertion uses its Width and Height; while it is null, the position and size guards
        /// accept any value.
        /// </summary>
        [NonSerialized]
        protected Canvas canvas;
        /// <summary>
        /// Stored inverted: false means the visibility filter passed, so a fresh instance starts
        /// visible.
        /// </summary>
        [NonSerialized]
        private bool shouldBeHidden;
        [NonSerialized]
        private bool elementEnabled;

        /// <summary>
        /// Z-order layer, copied to both the element and its border so the editing border stays on
        /// the same layer.
        /// </summary>
        private sbyte layerNb = 0;

        protected double top = 0;
        protected double left = 0;
        protected double width = 0;
        protected double height = 0;
        /// <summary>
        /// Used as the default RelativeHeight when an element is adapted to a new canvas (see
        /// SetDefaultRelativeSize).
        /// </summary>
        protected double originalScaleY = 0;
        /// <summary>
        /// Width-to-height ratio that SetDefaultRelativeSize uses to derive RelativeWidth from
        /// RelativeHeight.
        /// </summary>
        protected double relativeWidthToHeight;

        /// <summary>
        /// Set to true when a click on the border starts a move rather than a resize.
        /// </summary>
        [XmlIgnore]
        public bool IsDirectlySelected = false;
        /// <summary>
        /// Set by a right-click so that the next mouse-leave keeps the highlight instead of
        /// clearing it; that leave then resets the flag.
        /// </summary>
        private bool highlightIcon = false;

        [NonSerialized]
        protected Border border;
        /// <summary>
        /// Rotation in degrees, applied as a LayoutTransform and used to compute the border's
        /// bounding box.
        /// </summary>
        protected double angle;

        /// <summary>
        /// Resize lower limit: Resize rejects any width or height that is not greater than this.
        /// </summary>
        private static int minSize = 3;

        /// <summary>
        /// Position and size captured by SetForMoving and SetForResizing; they are the base values
        /// that drag deltas are added to.
        /// </summary>
        private double robLeft = 0;
        private double robTop = 0;
        protected double robWidth = 0;
        protected double robHeight = 0;
        /// <summary>
        /// Key used to match opacity and layer messages and to look up the logged user's
        /// restrictions.
        /// </summary>
        public long Id { get; set; }
        [XmlIgnore]
        public FrameworkElement WPFElement
        {
            get
            {
                return frameworkElement;
            }
            set
            {
                frameworkElement = value;
            }
        }
        public ShownPanel ParentShownPanel
        {
            get { return parentShownPanel; }
        }
        /// <summary>
        /// Parameterless constructor, needed by XmlSerializer; Id keeps its default of 0 unless it
        /// is deserialized or assigned.
        /// </summary>
        public VisualElement()
        { }

        /// <summary>
        /// Takes a new Id from Kernel.GetNewId only when asked, so copies or loads can keep an
        /// existing Id.
        /// </summary>
        public VisualElement(bool generateId)
        {
            if (generateId) Id = Kernel.GetNewId();
        }

        public virtual void Redraw()
        { }

        #region Init

        /// <summary>
        /// True while the visibility filter lets the element show. The private setter collapses or
        /// shows WPFElement, so WPFElement must exist before this is set.
        /// </summary>
        [XmlIgnore]
        internal bool VisibilityFilterPassed
        {
            get { return !shouldBeHidden; }
            private set
            {
                shouldBeHidden = !value;
                WPFElement.Visibility = shouldBeHidden ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Mirrors the flag onto WPFElement.IsEnabled; the setter needs a non-null WPFElement.
        /// </summary>
        [XmlIgnore]
        internal bool ElementEnabled
        {
            get { return elementEnabled; }
            set
            {
                elementEnabled = value;
                WPFElement.IsEnabled = value;
            }
        }

        /// <summary>
        /// Acts only when the requested state differs from the current one, so repeated calls do
        /// nothing. In edit mode, showing the element gives it an editing border; hiding it first
        /// clears the selection and then detaches the border, so no hidden element stays
        /// selectable.
        /// </summary>
        internal void SetVisibilityFilter(bool shouldBeShown)
        {
            if (VisibilityFilterPassed != shouldBeShown)
            {
                VisibilityFilterPassed = shouldBeShown;
                if (editedShownPanel.InEditMode)
                {
                    if (shouldBeShown)
                    {
                        SetEditMode();
                    }
                    else
                    {
                        UnSelect();
                        DetachEdit();
                    }
                }
            }
        }

        protected double opacity = 1;

        /// <summary>
        /// WPFElement must already exist, because its Loaded event is hooked at once and the hidden
        /// state is written to it. The panels are stored before SetSequenceNumber reads the panel's
        /// element list. AddToCanvas runs before AdjustVisualElement because sizing reads
        /// canvas.Height and Width. The edit border is added only when the element passed the
        /// visibility filter. This path does not call WPFElementInitialization.
        /// </summary>
        public virtual void Init(VisualElementInitParameters initParameters)
        {
            if (IsHidden) VisibilityFilterPassed = false;
            // Redraw runs through OnLoad once WPF has loaded the element, so drawing can rely on
            // the element being laid out.
            WPFElement.Loaded += delegate { OnLoad(); };
            parentShownPanel = initParameters.ParentShownPanel;
            editedShownPanel = parentShownPanel.EditedShownPanel;
            SetSequenceNumber(initParameters.InitMode);
            AddToCanvas(parentShownPanel.MainCanvas);
            AdjustVisualElement(initParameters);

            if (editedShownPanel.InEditMode && VisibilityFilterPassed) SetEditMode();

            // Z-index is set after the element joins the canvas so the stored layer takes effect.
            System.Windows.Controls.Panel.SetZIndex(WPFElement, LayerNb);
        }

        public virtual void OnLoad()
        {
            Redraw();
        }

        /// <summary>
        /// Adds the element to the given canvas without any panel, then forces a square of the
        /// client's configured element size. That size is written through SetWidth and SetHeight
        /// directly, so the canvas bounds checks are skipped.
        /// </summary>
        public virtual void InitForSynopticTable(Canvas canvas)
        {
            AddToCanvas(canvas);
            Redraw();
            AdjustSizeForSynopticTable();
        }

        /// <summary>
        /// Unlike Init, this path calls WPFElementInitialization first so subclasses can build
        /// their WPF element, and it skips numbering, sizing and edit mode.
        /// </summary>
        public virtual void InitForVideoReplayWindow(ShownPanel shownPanel)
        {
            WPFElementInitialization();
            parentShownPanel = shownPanel;
            editedShownPanel = shownPanel.EditedShownPanel;
            AddToCanvas(shownPanel.MainCanvas);
            Redraw();
        }

        protected virtual void WPFElementInitialization() { }

        internal void SetEditedShownPanel(EditedShownPanel editedShownPanel)
        {
            this.editedShownPanel = editedShownPanel;
        }

        internal void SetShownPanel(ShownPanel shownPanel)
        {
            this.parentShownPanel = shownPanel;
        }

        /// <summary>
        /// Adaptation mode rebuilds the size from default proportions and then scales content by
        /// the canvas height over Visualization.DEFAULT_HEIGHT; for example, a 1080-high canvas
        /// over a default of 540 gives Rescale(2). The other mode sizes from stored fractions first
        /// and then positions, so the Top and Left guards test against the new Height and Width.
        /// Rotation, text and opacity are applied last; opacity is skipped for IOpacityHidden
        /// elements.
        /// </summary>
        private void AdjustVisualElement(VisualElementInitParameters initParameters)
        {
            if (initParameters.InitMode == VisualElementInitMode.LoadOrCopyWithAdaptation)
            {
                SetDefaultScale();
                SetDefaultRelativeSize();
                AdjustPositionByRelativeParameters(initParameters.Offset);
                AdjustSize();
                Rescale(canvas.Height / (ClientSide.Visualization.DEFAULT_HEIGHT));
            }
            else
            {
                AdjustSizeAndScale();
                AdjustPositionByRelativeParameters(initParameters.Offset);
            }
            AdjustRotation();
            if (this is IText)
                ((IText)this).AdjustText();
            if (!(this is IOpacityHidden))
                AdjustOpacity();
        }

        #endregion

        #region Position & Size

        /// <summary>
        /// Range -100 to 100 step 1 is declared for the property editor; the setter also re-applies
        /// the z-index to the element and to the border when they exist.
        /// </summary>
        [UserPropertyNumeric("LayerNb", -100, 100, 1)]
        public sbyte LayerNb
        {
            get
            { return layerNb; }
            set
            {
                layerNb = value;

                if (WPFElement != null)
                    System.Windows.Controls.Panel.SetZIndex(WPFElement, LayerNb);
                if (border != null)
                    System.Windows.Controls.Panel.SetZIndex(border, LayerNb);
            }
        }

        /// <summary>
        /// A value is silently dropped when the element would then extend past the canvas bottom;
        /// for example, with canvas height 600 and Height 100, setting 550 is ignored while 500 is
        /// applied.
        /// </summary>
        [UserPropertyNumeric("Top", 0, 10000, 1)]
        public double Top
        {
            get { return GetTop; }
            set
            {
                if (CanSetTop(value))
                    SetTop = value;
            }
        }
        protected virtual double GetTop
        {
            get { return top; }
        }
        /// <summary>
        /// Writing a position rebuilds the element's Margin from both left and top, so the Top and
        /// Left setters always move the element as a whole.
        /// </summary>
        protected virtual double SetTop
        {
            set
            {
                top = value;
                if (WPFElement != null)
                    WPFElement.Margin = new Thickness(left, top, 0, 0);
            }
        }
        /// <summary>
        /// Only the lower edge is checked, using the current Height; with no canvas yet, any value
        /// is accepted.
        /// </summary>
        private bool CanSetTop(double value)
        {
            return canvas == null || (value + Height <= canvas.Height);
        }

        [UserPropertyNumeric("Left", 0, 10000, 1)]
        public double Left
        {
            get { return GetLeft; }
            set
            {
                if (CanSetLeft(value))
                    SetLeft = value;
            }
        }
        protected virtual double GetLeft
        {
            get { return left; }
        }
        /// <summary>
        /// Same rule as SetTop: the element is placed by its Margin rather than by Canvas.Left and
        /// Canvas.Top.
        /// </summary>
        protected virtual double SetLeft
        {
            set
            {
                left = value;
                if (WPFElement != null)
                    WPFElement.Margin = new Thickness(left, top, 0, 0);
            }
        }
        /// <summary>
        /// Only the right edge is checked, against the current Width.
        /// </summary>
        private bool CanSetLeft(double value)
        {
            return canvas == null || (value + Width <= canvas.Width);
        }

        [UserPropertyNumeric("Width", 0, 10000, 1, typeof(IWidthHidden))]
        public double Width
        {
            get { return GetWidth; }
            set
            {
                if (CanSetWidth(value))
                    SetWidth = value;
            }
        }
        protected virtual double GetWidth
        {
            get { return width; }
        }
        protected virtual double SetWidth
        {
            set
            {
                width = value;
                if (WPFElement != null)
                    WPFElement.Width = width;
            }
        }
        /// <summary>
        /// Zero and negative widths are always refused. Shrinking is always allowed. Growing is
        /// allowed only if the new width plus ActualLeft, which comes from RelativeLeft rather than
        /// Left, still fits the canvas; for example, a 1000-wide canvas with ActualLeft 700 allows
        /// growth up to 300.
        /// </summary>
        private bool CanSetWidth(double value)
        {
            if (value <= 0)
                return false;
            return canvas == null || ((value <= Width) || (value + ActualLeft <= canvas.Width));
        }

        [UserPropertyNumeric("Height", 0, 10000, 1, typeof(IHeightHidden))]
        public double Height
        {
            get { return GetHeight; }
            set
            {
                if (CanSetHeight(value))
                    SetHeight = value;
            }
        }
        protected virtual double GetHeight
        {
            get { return height; }
        }
        protected virtual double SetHeight
        {
            set
            {
                height = value;
                if (WPFElement != null)
                    WPFElement.Height = height;
            }
        }
        /// <summary>
        /// Same rule as CanSetWidth, applied vertically with ActualTop.
        /// </summary>
        private bool CanSetHeight(double value)
        {
            if (value <= 0)
                return false;
            return canvas == null || ((value <= Height) || (value + ActualTop <= canvas.Height));
        }

        /// <summary>
        /// Position and size stored as fractions of the canvas. They let an element keep its place
        /// when the canvas size changes, and AdjustPositionByRelativeParameters and AdjustSize turn
        /// them back into absolute values.
        /// </summary>
        public double RelativeTop
        { get; set; }
        public double RelativeLeft { get; set; }
        public double RelativeWidth { get; set; }
        public double RelativeHeight { get; set; }

        /// <summary>
        /// Captures the current absolute layout as fractions; for example, Top 150 on a 600-high
        /// canvas gives RelativeTop 0.25. A canvas must be set.
        /// </summary>
        internal void RefreshRelativePositionAndSizeParameters()
        {
            RelativeTop = Top / canvas.Height;
            RelativeLeft = Left / canvas.Width;
            RelativeWidth = Width / canvas.Width;
            RelativeHeight = Height / canvas.Height;
        }

        /// <summary>
        /// Shifts both fractions by the same offset and then clamps each to the range 0 to 1 minus
        /// the size. For example, RelativeTop 0.9 with RelativeHeight 0.2 and offset 0.05 becomes
        /// 0.8. The lower clamp runs last, so an element larger than the canvas is pinned at 0.
        /// </summary>
        private void AdjustPositionByRelativeParameters(double offset)
        {
            RelativeTop += offset;
            if (RelativeTop > 1 - RelativeHeight) RelativeTop = 1 - RelativeHeight;
            RelativeLeft += offset;
            if (RelativeLeft > 1 - RelativeWidth) RelativeLeft = 1 - RelativeWidth;
            if (RelativeTop < 0) RelativeTop = 0;
            if (RelativeLeft < 0) RelativeLeft = 0;
            Top = ActualTop;
            Left = ActualLeft;
        }

        /// <summary>
        /// Width is set before Height. Each setter still applies its growth guard, so a target that
        /// would overflow the canvas leaves that dimension unchanged.
        /// </summary>
        private void AdjustSize()
        {
            AdjustWidth();
            AdjustHeight();
        }
        protected virtual void AdjustWidth()
        {
            Width = RelativeWidth * canvas.Width;
        }
        protected virtual void AdjustHeight()
        {
            Height = RelativeHeight * canvas.Height;
        }

        /// <summary>
        /// Uses one configured value for both sides, so every element in a synoptic table is
        /// square.
        /// </summary>
        protected virtual void AdjustSizeForSynopticTable()
        {
            SetWidth = ClientSide.ClientSide.Instance.VisualElementSize;
            SetHeight = ClientSide.ClientSide.Instance.VisualElementSize;
        }

        /// <summary>
        /// zmiana przezroczystośći
        /// </summary>
        /// <param name="opacity"></param>
        /// <param name="vId">od kogo pochodzi wiadomość</param>
        internal void ChangeOpacity(double opacity, long vId)
        {

            // Reacts only when the message carries this element's Id and a different value, so a
            // caller may pass the same message to many elements. The opacity change is queued
            // through Tools.DispatcherBeginInvoke at Normal priority, and Redraw is then called
            // directly.
            if (vId == this.Id && opacity != this.Opacity)
            {
                Tools.DispatcherBeginInvoke(() =>
                {
                    this.Opacity = opacity;
                }, System.Windows.Threading.DispatcherPriority.Normal);
                Redraw();
            }
        }


        /// <summary>
        /// Zmiana Warstwy
        /// </summary>
        /// <param name="layerNb"></param>
        /// <param name="vId">od kogo pochodzi wiadomość</param>
        public virtual void ChangeLayerNb(sbyte layerNb, long vId)
        {
            // Same Id and change filter as ChangeOpacity; the LayerNb setter updates the z-order
            // of both the element and the border.
            if (vId == this.Id && layerNb != this.LayerNb)
            {
                this.LayerNb = layerNb;
            }
        }

        /// <summary>
        /// Uses height as the reference side for IWidthHidden elements and width otherwise, then
        /// passes the growth factor to Rescale; for example, a width going from 100 to 150 gives
        /// Rescale(1.5). The old value is read from the field before AdjustSize changes it.
        /// </summary>
        protected virtual void AdjustSizeAndScale()
        {
            double oldRatio = this is IWidthHidden ? height : width;
            AdjustSize();
            double newRatio = this is IWidthHidden ? height : width;
            double scale = newRatio / oldRatio;
            Rescale(scale);
        }

        protected virtual void Rescale(double scale) { }

        /// <summary>
        /// Rebuilds relative size from the stored height fraction and aspect ratio, correcting for
        /// the canvas shape. For example, originalScaleY 0.1, ratio 2 and a 1000x500 canvas give
        /// RelativeWidth 0.1*2*0.5 = 0.1, which is 100x50 in absolute units, keeping the 2:1 shape.
        /// </summary>
        private void SetDefaultRelativeSize()
        {
            RelativeHeight = originalScaleY;
            RelativeWidth = RelativeHeight * relativeWidthToHeight * (canvas.Height / canvas.Width);
        }
        protected virtual void SetDefaultScale() { }


        /// <summary>
        /// Absolute position derived from the fractions on every read. The width and height guards
        /// use these, not the stored top and left.
        /// </summary>
        protected double ActualTop { get { return RelativeTop * canvas.Height; } }
        protected double ActualLeft { get { return RelativeLeft * canvas.Width; } }
        #endregion

        #region Appearance

        public double Transparency { get; set; }

        /// <summary>
        /// przeźroczystość
        /// </summary>
        [UserPropertyRange("Opacity", 0, 1, 0.01, typeof(IOpacityHidden))]
        public double Opacity
        {
            get { return opacity; }
            set
            {
                opacity = value;
                AdjustOpacity();
            }
        }
        protected virtual void AdjustOpacity()
        {
            if (WPFElement != null)
                WPFElement.Opacity = opacity;
        }

        /// <summary>
        /// Stores the canvas before adding the element, so every later bounds check refers to this
        /// canvas.
        /// </summary>
        protected void AddToCanvas(Canvas canvas)
        {
            this.canvas = canvas;
            canvas.Children.Add(WPFElement);
        }

        public static string VisualElementDirectory { get { return "VisualElements\\"; } }
        public static string DefaultVisualElementDirectory { get { return "Default\\VisualElements\\"; } }
        #endregion

        #region Edit Mode
        /// <summary>
        /// Unhooks the three handlers added in AddBorder, removes the border from the canvas and
        /// drops it, so the next SetEditMode builds a fresh gray border. Handlers are matched by
        /// target and method, so the newly created delegates remove the originals.
        /// </summary>
        internal virtual void DetachEdit()
        {
            if (WPFElement != null)
            {
                if (border != null)
                {
                    border.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(Visual_LeftMouseDown);
                    border.MouseRightButtonUp -= new MouseButtonEventHandler(Visual_RightMouseUp);
                    border.MouseEnter -= new MouseEventHandler(Visual_MouseEnter);

                    if (canvas.Children.Contains(border))
                        canvas.Children.Remove(border);
                    border = null;
                }
            }
        }

        internal virtual void SetEditMode()
        {
            if (WPFElement != null)
                AddBorder();
        }

        /// <summary>
        /// Creates the border only once and reuses it afterwards. Its gray background at 0.01
        /// opacity is almost invisible but non-null, so the border still receives mouse input over
        /// the whole element. A tooltip is attached only for a device element whose object has a
        /// non-blank name, or for NotExistedDeviceElement. The border is added to the canvas only
        /// if it is not already there.
        /// </summary>
        private void AddBorder()
        {
            if (border == null)
            {
                border = new Border();
                border.BorderBrush = new SolidColorBrush(Colors.Gray);
                border.Background = new SolidColorBrush(Colors.Gray);
                border.Background.Opacity = 0.01;
                border.BorderThickness = new Thickness(1);
                border.Margin = new Thickness(Left, Top, 0, 0);
                SetBorderSize();

                border.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Visual_LeftMouseDown);
                border.MouseRightButtonUp += new MouseButtonEventHandler(Visual_RightMouseUp);
                border.MouseEnter += new MouseEventHandler(Visual_MouseEnter);
                if (this is DeviceElement)
                {
                    if ((this as DeviceElement)._AppObject != null && !string.IsNullOrWhiteSpace((this as DeviceElement)._AppObject.Name))
                        border.ToolTip = GetToolTip();
                }
                else if (this is NotExistedDeviceElement)
                    border.ToolTip = GetToolTip();
                System.Windows.Controls.Panel.SetZIndex(border, LayerNb);
            }
            if (canvas != null)
                if (!canvas.Children.Contains(border))
                    canvas.Children.Add(border);
        }

        /// <summary>
        /// Assumes the element is a DeviceElement with a non-null object; AddBorder calls it for a
        /// DeviceElement only after checking that.
        /// </summary>
        protected virtual ToolTip GetToolTip()
        {
            return ZonesHelper.GetToolTip(((this as DeviceElement)._AppObject).Name);
        }

        /// <summary>
        /// A left press selects the element and then arms moving on the edit panel; the actual drag
        /// is carried out elsewhere using these flags.
        /// </summary>
        void Visual_LeftMouseDown(object ob, MouseButtonEventArgs ea)
        {
            DoSelection();
            editedShownPanel.DoMove = true;
        }

        /// <summary>
        /// Without Left Ctrl, a click on an unselected element clears all other selections first.
        /// With Left Ctrl, the click adds an unselected element or removes a selected one. Right
        /// Ctrl is not checked.
        /// </summary>
        protected void DoSelection()
        {
            if (Selected == false)
            {
                if (!Keyboard.IsKeyDown(Key.LeftCtrl))
                    ParentShownPanel.LVisualElements.UnselectAll();
                Select();
            }
            else
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl))
                    UnSelect();
            }
        }

        /// <summary>
        /// Marks the highlight as sticky for the next mouse-leave. If the element is already blue,
        /// all selections are cleared and the highlight is reapplied.
        /// </summary>
        protected virtual void Visual_RightMouseUp(object ob, MouseButtonEventArgs ea)
        {
            highlightIcon = true;
            if (Highlighted)
            {
                ParentShownPanel.LVisualElements.UnselectAll();
                Highlight();
            }
        }

        /// <summary>
        /// A selected element keeps its red state; only unselected ones turn blue on hover.
        /// </summary>
        protected virtual void Visual_MouseEnter(object ob, MouseEventArgs ea)
        {
            if (Selected == false) Highlight();
        }

        /// <summary>
        /// Strict inequalities with firstCorner as top-left: an element at Left 10 and Width 20
        /// lies inside only if firstCorner.X &lt; 10 and secondCorner.X &gt; 30. Width and Height
        /// are the unrotated size.
        /// </summary>
        protected virtual bool IsInsideSelectionBorder(Point firstCorner, Point secondCorner)
        {
            return Left > firstCorner.X && Top > firstCorner.Y && Left + Width < secondCorner.X && Top + Height < secondCorner.Y;
        }

        internal void TryToSelect(Point firstCorner, Point secondCorner)
        {
            if (IsInsideSelectionBorder(firstCorner, secondCorner))
                Select();
        }

        /// <summary>
        /// The colour itself records the state, because Selected tests for a red brush and
        /// Highlighted for a blue one. The border must already exist, so this is only valid in edit
        /// mode. Each call realigns and resizes the border, then attaches the move, leave and press
        /// handlers.
        /// </summary>
        public virtual void Select()
        {
            border.BorderBrush = new SolidColorBrush(Colors.Red);
            border.Background = new SolidColorBrush(Colors.Red);
            border.Background.Opacity = 0.1;
            border.BorderThickness = new Thickness(1);
            border.Margin = new Thickness(Left, Top, 0, 0);
            SetBorderSize();
            AddEventsToBorder(border);
        }

        public virtual void Highlight()
        {
            border.BorderBrush = new SolidColorBrush(Colors.Blue);
            border.Background = new SolidColorBrush(Colors.Blue);
            border.Background.Opacity = 0.1;
            border.BorderThickness = new Thickness(1);
            border.Margin = new Thickness(Left, Top, 0, 0);
            SetBorderSize();
            AddEventsToBorder(border);
        }

        /// <summary>
        /// Sizes the border to the bounding box of the rotated element, so it covers everything
        /// that is drawn.
        /// </summary>
        protected void SetBorderSize()
        {
            border.Width = GetBorderWidthAfterRotation(Angle, Width, Height);
            border.Height = GetBorderHeightAfterRotation(Angle, Width, Height);
        }

        /// <summary>
        /// These handlers are active only while the element is selected or highlighted; UnSelect
        /// and UnHighlight remove them.
        /// </summary>
        void AddEventsToBorder(Border border)
        {
            border.MouseLeftButtonDown += new MouseButtonEventHandler(border_MouseDown);
            border.MouseLeave += new MouseEventHandler(border_MouseLeave);
            border.MouseMove += new MouseEventHandler(border_MouseMove);
        }

        /// <summary>
        /// A pointer within 3 units of the right or bottom edge shows the diagonal resize cursor
        /// when resizing is allowed; elsewhere it shows the move cursor. In the edge zone with
        /// resizing disallowed, the cursor is left unchanged. Pictures test against the border's
        /// size, while other elements test against their own Width and Height. The cursor chosen
        /// here is what border_MouseDown reads to choose between resize and move.
        /// </summary>
        void border_MouseMove(object sender, MouseEventArgs e)
        {
            if (this is PictureElement)
            {
                if (e.GetPosition(border).X >= border.Width - 3 || e.GetPosition(border).Y >= border.Height - 3)
                {
                    if (CanResizeByBorder)
                        border.Cursor = Cursors.SizeNWSE;
                }
                else
                {
                    border.Cursor = Cursors.SizeAll;
                }
            }
            else
            {
                if (e.GetPosition((IInputElement)border).X >= Width - 3 || e.GetPosition((IInputElement)border).Y >= Height - 3)
                {
                    if (CanResizeByBorder)
                        border.Cursor = Cursors.SizeNWSE;
                }
                else
                {
                    border.Cursor = Cursors.SizeAll;
                }
            }
        }

        /// <summary>
        /// Exactly one of the two lists must hold exactly one element (the ^ applies before the
        /// &amp;&amp;), and the element must be unrotated. For example, one highlighted and one
        /// selected element together block resizing.
        /// </summary>
        private bool CanResizeByBorder
        {
            get
            {
                bool isResizedByHighlight = editedShownPanel.HighlightedElementsList.Count == 1;
                bool isResizedBySelected = editedShownPanel.SelectedElementsList.Count == 1;
                return isResizedByHighlight ^ isResizedBySelected && Angle == 0;
            }
        }

        [UserPropertyRange("Angle", 0, 355, 5, typeof(IAngleHidden))]
        public double Angle
        {
            get { return angle; }
            set { SetAngle(value); }
        }

        /// <summary>
        /// A new angle is accepted only if the rotated bounding box still passes the width and
        /// height guards.
        /// </summary>
        protected virtual void SetAngle(double angleToSet)
        {
            if (CanSetAngle(angleToSet))
            {
                angle = angleToSet;
                AdjustRotation();
            }
        }

        /// <summary>
        /// The guards let shrinking through, so only growth of the bounding box is tested against
        /// the canvas. For example, 40x20 turned to 90 degrees gives a 20x40 box: the width shrinks
        /// and passes, while the height of 40 must fit below ActualTop.
        /// </summary>
        private bool CanSetAngle(double angle)
        {
            bool widthCan = CanSetWidth(GetBorderWidthAfterRotation(angle, Width, Height));
            bool heightCan = CanSetHeight(GetBorderHeightAfterRotation(angle, Width, Height));
            return widthCan && heightCan;
        }

        /// <summary>
        /// A LayoutTransform is used, so WPF lays out the element using its rotated bounds.
        /// </summary>
        private void AdjustRotation()
        {
            if (WPFElement != null)
                WPFElement.LayoutTransform = new RotateTransform(Angle);
        }

        /// <summary>
        /// Width of the bounding box of a width by height rectangle rotated by angle degrees; each
        /// quadrant flips signs so both terms stay non-negative. For example, 40x20 at 30 degrees
        /// gives 20*0.5 + 40*0.866, about 44.6; at 90 degrees it gives 20. A negative angle is
        /// first shifted by 360.
        /// </summary>
        static private double GetBorderWidthAfterRotation(double angle, double width, double height)
        {
            double borderWidth = width;
            if (angle != 0)
            {
                if (angle < 0)
                    angle += 360;
                if (angle > 0 && angle <= 90)
                    borderWidth = height * Math.Sin(angle * Math.PI / 180) + width * Math.Cos(angle * Math.PI / 180);
                else if (angle > 90 && angle <= 180)
                    borderWidth = height * Math.Sin(angle * Math.PI / 180) - width * Math.Cos(angle * Math.PI / 180);
                else if (angle > 180 && angle <= 270)
                    borderWidth = -height * Math.Sin(angle * Math.PI / 180) - width * Math.Cos(angle * Math.PI / 180);
                else
                    borderWidth = -height * Math.Sin(angle * Math.PI / 180) + width * Math.Cos(angle * Math.PI / 180);
            }
            return borderWidth;
        }

        /// <summary>
        /// Height counterpart of GetBorderWidthAfterRotation: for 40x20 at 90 degrees it returns
        /// 40*1 + 20*0 = 40; at 180 degrees it returns 20 again.
        /// </summary>
        static private double GetBorderHeightAfterRotation(double angle, double width, double height)
        {
            double borderHeight = height;

            if (angle != 0)
            {
                if (angle < 0)
                    angle += 360;
                if (angle > 0 && angle <= 90)
                    borderHeight = width * Math.Sin(angle * Math.PI / 180) + height * Math.Cos(angle * Math.PI / 180);
                else if (angle > 90 && angle <= 180)
                    borderHeight = width * Math.Sin(angle * Math.PI / 180) - height * Math.Cos(angle * Math.PI / 180);
                else if (angle > 180 && angle <= 270)
                    borderHeight = -width * Math.Sin(angle * Math.PI / 180) - height * Math.Cos(angle * Math.PI / 180);
                else
                    borderHeight = -width * Math.Sin(angle * Math.PI / 180) + height * Math.Cos(angle * Math.PI / 180);
            }
            return borderHeight;
        }

        /// <summary>
        /// The current cursor decides the mode: the diagonal resize cursor set by border_MouseMove
        /// switches the panel to resizing, and any other cursor switches it to moving and marks the
        /// element as directly selected.
        /// </summary>
        void border_MouseDown(object ob, MouseButtonEventArgs me)
        {
            if (border.Cursor == Cursors.SizeNWSE)
            {
                editedShownPanel.DoResize = true;
                editedShownPanel.DoMove = false;
            }
            else
            {

                IsDirectlySelected = true;
                editedShownPanel.DoMove = true;
                editedShownPanel.DoResize = false;
            }
        }

        /// <summary>
        /// Restores the arrow cursor. An unselected element loses its blue highlight unless a
        /// right-click made the highlight sticky, in which case only the flag is reset, so the
        /// highlight survives exactly one leave.
        /// </summary>
        void border_MouseLeave(object ob, MouseEventArgs me)
        {
            if (border != null)
                border.Cursor = Cursors.Arrow;

            if (!Selected)
            {
                if (!highlightIcon)
                {
                    UnHighlight();
                }
                else highlightIcon = false;
            }
        }
        //We let the visible elements to have directly access only to the Highlighted and Selected properties,
        //so that changes in the logic of elements selection, remain without affecting them.
        public virtual bool Selected
        {
            get { return (border != null && border.BorderBrush is SolidColorBrush && ((SolidColorBrush)border.BorderBrush).Color == Colors.Red); }
        }
        public virtual bool Highlighted
        {
            get { return (border != null && border.BorderBrush is SolidColorBrush && ((SolidColorBrush)border.BorderBrush).Color == Colors.Blue); }
        }

        /// <summary>
        /// Returns the border to the gray idle look and removes the selection-time handlers, but
        /// only while the border is on the canvas; otherwise nothing changes.
        /// </summary>
        internal virtual void UnSelect()
        {
            if (border != null && canvas != null && canvas.Children.Contains(border))
            {
                RemoveEventsFromBorder(border);
                border.BorderBrush = new SolidColorBrush(Colors.Gray);
                border.Background = new SolidColorBrush(Colors.Gray);
                border.Background.Opacity = 0.01;
                border.BorderThickness = new Thickness(1);
            }
        }

        /// <summary>
        /// Same restyling as UnSelect; callers pick one or the other depending on the state being
        /// left.
        /// </summary>
        internal virtual void UnHighlight()
        {
            if (border != null && canvas != null && canvas.Children.Contains(border))
            {
                RemoveEventsFromBorder(border);
                border.BorderBrush = new SolidColorBrush(Colors.Gray);
                border.Background = new SolidColorBrush(Colors.Gray);
                border.Background.Opacity = 0.01;
                border.BorderThickness = new Thickness(1);
            }
        }

        internal virtual void Unload() { }

        void RemoveEventsFromBorder(Border border)
        {
            border.MouseLeftButtonDown -= new MouseButtonEventHandler(border_MouseDown);
            border.MouseMove -= new MouseEventHandler(border_MouseMove);
            border.MouseLeave -= new MouseEventHandler(border_MouseLeave);
        }

        /// <summary>
        /// Snaps a drag target to a grid of step units, measured from the position stored by
        /// SetForMoving. The offsets are truncated to whole numbers first. For example, robLeft
        /// 103, x 9.7 and step 10 give 112, which snaps to 110. Since the remainder keeps the sign
        /// of the dividend, -7 snaps to 0, which rounds toward zero.
        /// </summary>
        public PointD GetNewPointToStep(double x, double y, int step)
        {
            double x1 = robLeft + (int)x;
            double y1 = robTop + (int)y;

            double x2 = x1 - (x1 % step);
            double y2 = y1 - (y1 % step);

            return new PointD(x2, y2);
        }

        /// <summary>
        /// Each axis goes through its own guard, so a move that would cross the canvas edge is
        /// dropped on that axis alone. The border is then aligned with wherever the element
        /// actually ended up. The border must exist.
        /// </summary>
        internal virtual void MoveBy(double dx, double dy)
        {
            Left += dx;
            Top += dy;
            border.Margin = new Thickness(Left, Top, 0, 0);
        }

        internal virtual void MoveBy(Vector moveOffset)
        {
            MoveBy(moveOffset.X, moveOffset.Y);
        }

        internal virtual void DragNode(Point newPosition) { }

        /// <summary>
        /// Must run before a drag so GetNewPointToStep has the start position to add deltas to.
        /// </summary>
        internal void SetForMoving()
        {
            robLeft = Left;
            robTop = Top;
        }

        /// <summary>
        /// x and y are deltas from the size captured by SetForResizing. Both results must exceed
        /// minSize; for example, a start width of 50 with x = -48 gives 2, and the whole resize is
        /// ignored. The border is sized first and the element then takes its size through the
        /// guarded Height and Width setters.
        /// </summary>
        internal virtual void Resize(double x, double y)
        {
            if (robWidth + x > minSize && robHeight + y > minSize)
            {
                border.Width = robWidth + x;
                border.Height = robHeight + y;
                Height = border.Height;
                Width = border.Width;
            }
        }

        /// <summary>
        /// Captures the border size, not the element size, as the base for Resize deltas.
        /// </summary>
        internal virtual void SetForResizing()
        {
            robWidth = border.Width;
            robHeight = border.Height;
        }

        #endregion

        #region Other
        /// <summary>
        /// Removes the element and its border from the canvas and from the panel's element list;
        /// the border may already be null.
        /// </summary>
        internal virtual void Delete()
        {
            canvas.Children.Remove(WPFElement);
            canvas.Children.Remove(border);
            ParentShownPanel.LVisualElements.Remove(this);
        }

        /// <summary>
        /// Only a red (selected) border is realigned after an external position or size change.
        /// </summary>
        public virtual void SetBorderSizeAndPositionIfSelected()
        {
            if (Selected)
            {
                border.Margin = new Thickness(Left, Top, 0, 0);
                SetBorderSize();
            }
        }

        #region IComparable Members

        /// <summary>
        /// Works only as an equality test: it returns 0 when every compared property matches and -1
        /// otherwise, never 1. Objects of different runtime types are never equal. Only properties
        /// marked UserPropertyDescription or CheckPropertyChange are checked, in this order:
        /// IComparable values, then collections through Tools.Compare, then a null on just one
        /// side, then string forms.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            int result = 0;
            if (obj.GetType() == GetType())
            {
                TypeConverter converter = TypeDescriptor.GetConverter(this);
                foreach (PropertyDescriptor descriptor in TypeDescriptor.GetProperties(GetType()))
                {
                    if (descriptor.Attributes[typeof(UserPropertyDescription)] == null && descriptor.Attributes[typeof(CheckPropertyChange)] == null) continue;
                    if (descriptor.GetValue(this) is IComparable)
                    {
                        if (((IComparable)descriptor.GetValue(this)).CompareTo(descriptor.GetValue(obj)) != 0)
                        {
                            return -1;
                        }
                    }
                    else if (descriptor.GetValue(this) is ICollection)
                    {
                        if (Tools.Compare((ICollection)descriptor.GetValue(this), (ICollection)descriptor.GetValue(obj)) != 0)
                        {
                            return -1;
                        }
                    }
                    else if (descriptor.GetValue(this) != null && descriptor.GetValue(obj) == null ||
                             descriptor.GetValue(this) == null && descriptor.GetValue(obj) != null)
                    {
                        // either this or obj are null and the other isn't
                        return -1; // not equal
                    }
                    else if (descriptor.GetValue(this) != null && descriptor.GetValue(obj) != null &&
                             descriptor.GetValue(this).ToString() != descriptor.GetValue(obj).ToString())
                    {
                        // 2 objects are not the same
                        return -1; // not equal
                    }
                }
            }
            else
            {
                result = -1;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Prompts only when a password restriction applies; without one the action is always
        /// allowed.
        /// </summary>
        public virtual bool CheckPassword()
        {
            bool b = true;
            if (IsPasswordRequired)
            {
                b = ClientSide.ClientMethods.ShowPasswordWindow();
            }
            return b;
        }
        #endregion

        /// <summary>
        /// These properties carry only their attributes; nothing in this class reads or writes
        /// their values.
        /// </summary>
        [UserPropertyChangeType("Change type")]
        public Object ChangeTypeProperty { get; set; }

        [UserPropertyButtonsForAlignment("Element Alignment")]
        public Object AlignmentProperty { get; set; }

        [UserPropertyReposition("Reposition")]
        public Object RepositionProperty { get; set; }

        /// <summary>
        /// Shifts through the guarded Left and Top setters, so a shift that would leave the canvas
        /// is dropped per axis, and the border is not moved.
        /// </summary>
        public virtual void Offset(double offsetX, double offsetY)
        {
            Left += offsetX;
            Top += offsetY;
        }

        /// <summary>
        /// A shallow copy: the clone keeps the same Id and shares the WPF element, border, canvas
        /// and panel references until they are reassigned.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #region copy-paste

        [XmlIgnore]
        public bool WereSelected { get; set; }

        #endregion

        /// <summary>
        /// Uses the border size when a border exists, which is the rotated bounding box, and
        /// otherwise the unrotated element size.
        /// </summary>
        internal Rect ActualBoundaries { get { return new Rect(Left, Top, border != null ? border.Width : Width, border != null ? border.Height : Height); } }

        public virtual int SequenceNumber { get; set; }

        /// <summary>
        /// LoadAsItIs keeps the stored number. Otherwise the element gets one more than the highest
        /// number among elements of exactly the same runtime type on the panel; for example,
        /// existing numbers 1 and 2 give 3. Subclasses are numbered separately.
        /// </summary>
        private void SetSequenceNumber(VisualElementInitMode initMode)
        {
            if (initMode == VisualElementInitMode.LoadAsItIs)
                return;
            var q = parentShownPanel.LVisualElements;
            var lookup = q.ToLookup(x => x.GetType());
            IEnumerable<int> list = lookup[this.GetType()].Select(x => x.SequenceNumber);
            SequenceNumber = list.Max() + 1;
        }

        public override string ToString()
        {
            return TranslatedTypeName;
        }

        /// <summary>
        /// Display name comes from VisualElementTools for the runtime type, so subclasses show
        /// their own type name.
        /// </summary>
        public virtual string TranslatedTypeName
        {
            get { return VisualElementTools.ObtainTranslatedTypeName(GetType()); }
        }

        #region restrictions

        /// <summary>
        /// Restrictions are per logged user and per element Id; any IsHidden entry hides the
        /// element during Init.
        /// </summary>
        public bool IsHidden
        {
            get { return ObtainRestrictions().Exists(x => x.Type == RestrictionType.IsHidden); }
        }

        /// <summary>
        /// Only elements that implement IPassword can ask for a password, whatever restrictions
        /// exist.
        /// </summary>
        protected virtual bool IsPasswordRequired
        {
            get
            {
                if (this is IPassword)
                    return ObtainRestrictions().Exists(x => x.Type == RestrictionType.IsPasswordRequired);
                return false;
            }
        }

        /// <summary>
        /// Likewise limited to IEditTimeTrigger elements.
        /// </summary>
        public virtual bool CanEditTimeTrigger
        {
            get
            {
                if (this is IEditTimeTrigger)
                    return ObtainRestrictions().Exists(x => x.Type == RestrictionType.EditTimeTrigger);
                return false;
            }
        }

        /// <summary>
        /// For IReaders elements, takes the first Readers restriction, reads its value as a list of
        /// Ids, and returns the current client's Door objects with matching Ids. When there is no
        /// such restriction or the element is not IReaders, it returns an empty list.
        /// </summary>
        protected List<Door> Readers
        {
            get
            {
                List<Door> readers = new List<Door>();
                if (this is IReaders)
                {
                    Restriction rtir = ObtainRestrictions().FirstOrDefault(x => x.Type == RestrictionType.Readers);
                    if (rtir != null)
                    {
                        var readersIds = rtir.Value as List<long>;
                        readers = ClientSide.ClientSide.Instance.CurrentAppObjects.OfType<Door>().Where(x => readersIds.Contains(x.Id)).ToList();
                    }
                }
                return readers;
            }
        }

        /// <summary>
        /// The restriction list is fetched fresh on each call; the properties above do not cache
        /// it.
        /// </summary>
        protected List<Restriction> ObtainRestrictions()
        {
            return LoggedUser.Instance.ObtainRestrictions(this.Id);
        }
        #endregion
    }
}
