/*
 * Shows one video stream inside a VideoControl, lets the user pick the stream from a filtered
 * combobox, and connects the stream's parent device through the shared DeviceManager. Init builds
 * the control, hooks the selection and load events, then on a background task queues ChangeDisplay
 * on the UI dispatcher. ChangeDisplay resolves the parent first. Assigning StreamParent runs
 * OnStreamParentChanged, which adds or reconfigures a QUASAREN device. It then takes either the
 * QUASAREN path or the CCTVCentral (RTSP) path to attach an ICamera to the media element. When no
 * QUASAREN camera is found yet, a 2-second DispatcherTimer retries until one appears.
 * StreamElements linked to this display by DisplayId are picked or unpicked to mirror the shown
 * stream. The aspect ratio settings tie the control's width and height together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.Devices.IP;
using Quasaren.Devices.DradeRa;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.ClientSide;
using System.Windows.Threading;
using System.Threading.Tasks;
using Utilities;
using System.ComponentModel;
using System.Xml.Serialization;
using CustomControls;
using System.Management;
using System.Windows.Controls;
using System.Speech.Synthesis;
using DorsaTor.Essential;
using Quasaren.Common.Base.Fisheye;
using Calsavex.Video.Devices;
using Calsavex.Video.DirectShow.Controls;
using Calsavex.Video.MediaFoundation;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Elementy ekranu obsługujące displeje użytkownika 
    /// </summary>
    [Serializable]
    public class DisplayElement : DeviceElement, IAngleHidden, ICommandsHidden
    {
        /// <summary>
        /// Not serialized. Assign it through StreamParent, because only the property setter runs
        /// OnStreamParentChanged and so connects the device; writing the field directly skips that
        /// step.
        /// </summary>
        [NonSerialized]
        private SystemIP streamParent;

        /// <summary>
        /// Non-null only while a retry cycle is running. CancelSetCamera nulls it, so the next
        /// ForceSetCamera can build a fresh timer; while it is set, further ForceSetCamera calls do
        /// nothing.
        /// </summary>
        [NonSerialized]
        private DispatcherTimer timerSetCamera;

        /// <summary>
        /// Remembers whether the device was last added through the proxy endpoint.
        /// OnStreamParentChanged compares it with EnableProxy to detect a mode switch. It starts
        /// false.
        /// </summary>
        private bool proxy;
        private AspectRatioMode aspectRatio;
        /// <summary>
        /// Set only by the AspectRatio setter. While it is false, SetWidth and SetHeight ignore
        /// widthRatio and heightRatio, which then keep their earlier values (0 before any ratio is
        /// chosen).
        /// </summary>
        private bool ratioEnabled;
        private int widthRatio;
        private int heightRatio;

        /// <summary>
        /// Captured in SetEditMode and applied to the media element in WPFElementInitialization.
        /// Null means no home position.
        /// </summary>
        private FisheyePosition fisheyeHome;

        /// <summary>
        /// True only inside SetDisplayedStream. It stops the combobox SelectionChanged handler from
        /// calling the _StreamId setter, which would call SetDisplayedStream again.
        /// </summary>
        private bool ignoreSelectionChanged = false;

        /// <summary>
        /// Filter zapewniający dostępność wyboru tylko streamów dostępnych dla użytkownika
        /// </summary>
        private ObjectsFilter streamsSelectionFilter;

        /// <summary>
        /// Returns false for every object passed in.
        /// </summary>
        public override bool ElementIsOwnedOfDevice(AppObject ob)
        {
            return false;
        }

        public static void DisconnectDevices()
        {
            // Static, and it acts on the process-wide DeviceManager instance rather than on this
            // element's devices alone.
            DeviceManager.Instance.Clean();
        }

        [XmlIgnore]
        public SystemIP StreamParent { get => streamParent; set { streamParent = value; OnStreamParentChanged(); } }

        [XmlIgnore]
        public VideoControl VideoControl { get => WPFElement as VideoControl; }

        [XmlIgnore]
        private ComboBox StreamsSelectionCombobox { get => VideoControl.StreamsSelectionCombobox; }

        /// <summary>
        /// Wysokość controlki z selekcją streamów
        /// </summary>
        [XmlIgnore]
        private double StreamsSelectionComboboxHeight { get => VideoControl.StreamsSelectionCombobox.Height; }

        #region Konstruktory 

        public DisplayElement() : base() { }
        public DisplayElement(bool generateId) : base(generateId) { }

        #endregion

        /// <summary>
        /// A typed view over _AppObject: reads give null when _AppObject is not a Stream, and
        /// writes replace _AppObject.
        /// </summary>
        private Stream Camera { get => _AppObject as Stream; set => _AppObject = value; }

        /// <summary>
        /// The order matters. The filter must exist before InitStreamsSelectionCombobox reads it,
        /// and the control must exist before the combobox event is hooked, because the combobox
        /// lives inside it. Exceptions are logged and not rethrown, so a failure can leave the
        /// element partly initialized.
        /// </summary>
        public override void Init(VisualElementInitParameters initParameters)
        {
            try
            {
                DateTime time0 = DateTime.Now;

                SetStreamsSelectionFilter();
                WPFElementInitialization();

                StreamsSelectionCombobox.SelectionChanged += StreamsSelecionCombobox_SelectionChanged;

                base.Init(initParameters);

                // Runs off the calling thread. ChangeDisplay is queued on the application
                // dispatcher at SystemIdle priority, so it runs only after pending UI work.
                Task.Run(() =>
                {
                    var cam = _AppObject as Stream;
                    if (cam != null)
                    {
                        Camera = cam;

                        System.Windows.Application.Current
                              .Dispatcher
                              .BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle,
                                           new Action(() => { ChangeDisplay(); }));
                    }
                    // A stream id below 1 means no stream is assigned, so Camera is cleared before
                    // the elements are redrawn.
                    if (_StreamId < 1)
                        Camera = null;

                    RedrawAllElements();
                });

                // This runs while the background task may still be working.
                // InitStreamsSelectionCombobox reassigns _StreamId, which looks the object up
                // again and calls SetDisplayedStream.
                InitStreamsSelectionCombobox();
                (WPFElement).ToolTip = ToString();
            }
            catch (Exception e)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("DisplayElement Init" + e.Message + " " + (e.StackTrace == null ? "" : e.StackTrace), e);
            }
        }

        /// <summary>
        /// Only changes to IsActive are handled; every other property change is ignored.
        /// </summary>
        private void VideoControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsActive")
            {
                HandleEventIsActiveChange(sender);
            }
        }

        /// <summary>
        /// Makes IsActive exclusive across all shown panels. When this control becomes active,
        /// every other DisplayElement is set inactive. Those changes raise IsActive events too, but
        /// they carry false, so nothing cascades.
        /// </summary>
        private void HandleEventIsActiveChange(object sender)
        {
            VideoControl vc = sender as VideoControl;
            if (vc != null)
            {
                if (vc.IsActive == true)
                {
                    UnsetIsActiveOnTheRestControl();
                }
            }
        }

        /// <summary>
        /// Walks the elements of all panels, not just the parent panel, and skips this instance.
        /// </summary>
        private void UnsetIsActiveOnTheRestControl()
        {
            foreach (var obj in ShownPanels.Instance.GetElementsOnAllPanelsOfType<DisplayElement>().Where(x => x != this))
            {
                obj.unsetIsActive();
            }
        }

        private void unsetIsActive()
        {
            this.VideoControl.IsActive = false;
        }

        /// <summary>
        /// Ustawia filter identyfikatorów streamów, które będą do wyboru w rozwijanej liście
        /// </summary>
        private void SetStreamsSelectionFilter()
        {
            //Pobieram reprezentację restrykcji ze zbioru restrykcji przypisanych do elementu
            var restriction = ObtainRestrictions().FirstOrDefault(x => x.Type == RestrictionType.StreamsSelectionFilter);

            //Jeżeli restrykcja istnieje, to przypisuję do zmiennej klasowej wartość restrykcji, w przeciwnym wypadku rezygnuję z restrykcji
            if (restriction != null)
            {
                // The restriction's Value is used as the filter that decides combobox visibility
                // and which stream ids are listed.
                streamsSelectionFilter = restriction.Value as ObjectsFilter;
            }
            else
            {
                // With no matching restriction, a default-constructed ObjectsFilter is used, so
                // its default UseFilter and ObjectsIds decide what the combobox shows.
                streamsSelectionFilter = new ObjectsFilter();
            }
        }

        /// <summary>
        /// Replay windows always hide the stream combobox, whatever the filter allows.
        /// </summary>
        public override void InitForVideoReplayWindow(ShownPanel shownPanel)
        {
            base.InitForVideoReplayWindow(shownPanel);

            SetStreamsSelectionComboboxVisibility(false);
        }

        protected override void WPFElementInitialization()
        {
            // Icon visibility, resolution display and the volume and microphone restrictions are
            // read once here. Later changes reach the control only through the underscore
            // properties.
            var videoControl = new VideoControl();
            videoControl.MediaElement.PlaybackSwitch += new EventHandler(MediaElement_PlaybackSwitch);
            videoControl.MediaElement.LiveSwitch += new EventHandler(MediaElement_LiveSwitch);
            videoControl.MediaElement.SetIconsVisibility(HideIcons);
            videoControl.MediaElement.Video.ShowResolution = _ShowResolution;
            videoControl.PropertyChanged += new PropertyChangedEventHandler(VideoControl_PropertyChanged);
            videoControl.MediaElement.setRestrictionToAudioControl(IsVolumeAllowed, IsMicrophoneAllowed);
            videoControl.Loaded += new RoutedEventHandler(VideoControl_Loaded);
            WPFElement = videoControl;

            // Applies the fisheye home captured in an earlier SetEditMode, if there is one.
            if (fisheyeHome != null)
            {
                videoControl.MediaElement.SetFisheyePosition(fisheyeHome);
            }
        }

        /// <summary>
        /// Sets visibility, fills the items, then reassigns _StreamId to itself. The reassignment
        /// reloads the object and selects it in the combobox now that the items exist.
        /// </summary>
        private void InitStreamsSelectionCombobox()
        {
            SetStreamsSelectionComboboxVisibility(IsStreamSelectionEnabled);
            FillStreamsSelectionCombobox();
            _StreamId = StreamId;
        }

        public event EventHandler VideoControlLoaded;
        /// <summary>
        /// Re-raises the control's Loaded event with this element as the sender.
        /// </summary>
        void VideoControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (VideoControlLoaded != null)
            {
                VideoControlLoaded(this, EventArgs.Empty);
            }
        }

        #region Zmiana streamu dla elementu
        /// <summary>
        /// Queues ChangeDisplay on the dispatcher at Normal priority, so it is refreshed on the UI
        /// thread.
        /// </summary>
        internal void LicenseChanged()
        {
            Tools.DispatcherInvoke(new Action(() => { ChangeDisplay(); }), System.Windows.Threading.DispatcherPriority.Normal);
        }

        /// <summary>
        /// Syncs the combobox, Camera, the media element and the linked StreamElements to one
        /// stream. A null stream selects value 0, which matches the rule in _StreamId that ids
        /// below 1 mean no stream.
        /// </summary>
        public void SetDisplayedStream(Stream stream)
        {
            // The flag must be raised before SelectedValue changes and lowered after. Otherwise
            // the SelectionChanged handler would set _StreamId, which calls this method again.
            ignoreSelectionChanged = true;

            if (stream != null)
                StreamsSelectionCombobox.SelectedValue = stream.Id;
            else
                StreamsSelectionCombobox.SelectedValue = 0;

            ignoreSelectionChanged = false;

            // Camera is set after the combobox and before ChangeDisplay, because ChangeDisplay
            // reads Camera to find the device camera.
            Camera = stream;

            ChangeDisplay();
            RedrawAllElements();
        }
        #endregion

        /// <summary>
        /// Odświeża elementy je)li zmieniłe są elementy placy itp.
        /// </summary>
        internal void RedrawAllElements()
        {
            try
            {
                // All linked elements are first unpicked and then only the matching ones are
                // picked, so a previously shown stream never stays highlighted. Errors are logged
                // only.
                UnselectAllElements();

                if (appObject is Stream && appObject != null)
                {
                    SelectDisplayedStreamElement(appObject as Stream);
                }
            }
            catch (Exception e)
            {
                LogsTools.AddErrorToFileWithInnerExceptions(
                    "DisplayElement RedrawAllElements" + e.Message + " " + (e.StackTrace == null ? "" : e.StackTrace), e);
            }
        }

        /// <summary>
        /// Odznacza wszystkie elementy bez względu na to, czy wyświetlają one nagranie czy nie
        /// </summary>
        private void UnselectAllElements()
        {
            // Only StreamElements whose DisplayId equals this element's Id count as linked to this
            // display.
            foreach (var el in ParentShownPanel.GetElementsOfType<StreamElement>().Where(x => x.DisplayId == this.Id))
            {
                el.Unselect();
            }
        }

        /// <summary>
        /// Zaznacza wszystkie elementy, które wyświetlają dane nagranie
        /// </summary>
        private void SelectDisplayedStreamElement(Stream stream)
        {
            // A shot matches only elements holding that same shot. A plain stream matches only
            // elements without a shot whose AppObject has the same Id, so an element holding a
            // shot is never picked for a plain stream.
            IEnumerable<StreamElement> elements = Enumerable.Empty<StreamElement>();

            if (stream is StreamShot)
            {
                elements = ParentShownPanel.GetElementsOfType<StreamElement>()
                    .Where(x => x.DisplayId == this.Id && x.streamShot != null && x.streamShot.Id == stream.Id);
            }
            else if (stream != null)
            {
                elements = ParentShownPanel.GetElementsOfType<StreamElement>()
                    .Where(x => x.DisplayId == this.Id && x._AppObject is Stream && x.streamShot == null && x._AppObject.Id == stream.Id);
            }

            foreach (var el in elements)
            {
                el.Pick();
            }
        }

        #region przełączanie audioelementów na playback
        /// <summary>
        /// Switching to live tells every PlayElement on the parent panel to follow this display's
        /// live camera.
        /// </summary>
        void MediaElement_LiveSwitch(object sender, EventArgs e)
        {
            var playElements = ParentShownPanel.GetElementsOfType<PlayElement>();
            foreach (var playElement in playElements)
            {
                playElement.SetLiveCamera(this);
            }
        }

        /// <summary>
        /// The playback counterpart of MediaElement_LiveSwitch; it also applies to every
        /// PlayElement on the parent panel.
        /// </summary>
        void MediaElement_PlaybackSwitch(object sender, EventArgs e)
        {
            var playElements = ParentShownPanel.GetElementsOfType<PlayElement>();
            foreach (var playElement in playElements)
            {
                playElement.SetPlaybackCamera(this);
            }
        }

        #endregion

        #region Skalowanie kamery
        protected override void SetDefaultScale()
        {
            // The default vertical scale is 200 divided by Visualization.DEFAULT_HEIGHT, and the
            // starting width-to-height factor is 1.
            originalScaleY = 200.0 / Visualization.DEFAULT_HEIGHT;
            relativeWidthToHeight = 1.0;
        }

        /// <summary>
        /// With a ratio locked, the height follows the width, plus the combobox height when stream
        /// selection is visible. Example for 16:9 with width 320 and a combobox 25 high: 9/16 gives
        /// 0.5625, times 320 gives 180, plus 25 gives a height of 205. The height field is then
        /// synced to that value.
        /// </summary>
        protected override double SetWidth
        {
            set
            {
                width = value;

                if (WPFElement != null)
                {
                    WPFElement.Width = width;

                    if (ratioEnabled)
                    {
                        double ratio = (double)heightRatio / (double)widthRatio;
                        WPFElement.Height = IsStreamSelectionEnabled ? (ratio * width) + StreamsSelectionComboboxHeight : ratio * width;
                        height = WPFElement.Height;
                    }
                }
            }
        }

        /// <summary>
        /// The inverse of SetWidth: the combobox height is removed before the ratio is applied.
        /// Example for 16:9 with height 205 and a combobox 25 high: 205 - 25 gives 180, times 16/9
        /// gives a width of 320. The width field is then synced.
        /// </summary>
        protected override double SetHeight
        {
            set
            {
                height = value;

                if (WPFElement != null)
                {
                    WPFElement.Height = height;

                    if (ratioEnabled)
                    {
                        double ratio = (double)widthRatio / (double)heightRatio;
                        WPFElement.Width = IsStreamSelectionEnabled ? ratio * (height - StreamsSelectionComboboxHeight) : ratio * height;
                        width = WPFElement.Width;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Informacja czy na elementcje powinny być widoczna ikony (rejestracji, sterowania PTZ itp.) Służy głównie do umieszczania
        /// elementów na wielu ekranach.
        /// </summary>
        public bool AllowOnDisplayPTZ { get; set; }
        /// <summary>
        /// The stored value. _HideIcons is the editor-facing wrapper that also pushes the value to
        /// the control.
        /// </summary>
        public bool HideIcons { get; set; }

        #region Dynamiczna konfiguracja
        /// <summary>
        /// The underscore properties are XmlIgnore editor entries that forward to the plain stored
        /// properties and update the live control. Except for _ShowResolution, they need
        /// VideoControl to exist.
        /// </summary>
        [XmlIgnore]
        [UserPropertyBoolean("HideIcons")]
        public bool _HideIcons
        {
            set
            {
                HideIcons = value;
                VideoControl.MediaElement.SetIconsVisibility(HideIcons);
            }
            get { return HideIcons; }
        }

        public bool FullPath { get; set; }

        [XmlIgnore]
        [UserPropertyBoolean("Main stream only")]
        public bool _FullPath
        {
            set
            {
                // FullPath is applied to the media element at once. ChangeDisplay and the retry
                // timer also reapply it before they attach a camera.
                VideoControl.MediaElement.FullPath = value;
                FullPath = value;
            }
            get { return FullPath; }
        }

        public bool ShowResolution { get; set; }

        [XmlIgnore]
        [UserPropertyBoolean("Show resolution")]
        public bool _ShowResolution
        {
            set
            {
                // The value is stored even without a control, and WPFElementInitialization reads
                // it back when it builds the control.
                if (VideoControl != null)
                    VideoControl.MediaElement.Video.ShowResolution = value;

                ShowResolution = value;
            }
            get { return ShowResolution; }
        }
        #endregion Dynamiczna konfiguracja

        #region Fullscreen
        /// <summary>
        /// Does nothing when the control or its media element is missing. Unload calls it to leave
        /// fullscreen.
        /// </summary>
        internal void SetFullscreenMode(bool shouldBeFullScreen)
        {
            if (VideoControl != null && VideoControl.MediaElement != null)
            {
                VideoControl.MediaElement.FullScreen = shouldBeFullScreen;
            }
        }
        #endregion Fullscreen

        /// <summary>
        /// Prztelaczanie lekazel w trybie playback
        /// </summary>
        private void ChangeDisplay()
        {
            // Attaches the device camera for the current Camera to the media element and updates
            // the OSD text. Nothing happens when the parent cannot be resolved. Exceptions are
            // logged, not rethrown.
            try
            {
                DateTime time0 = DateTime.Now;
                bool licExp = false;
                // The parent must be resolved first, because the switch below picks between the
                // QUASAREN and RTSP paths by its type.
                GetStreamParent();

                if (StreamParent != null)
                {
                    switch (StreamParent)
                    {
                        #region QUASAREN
                        case QUASAREN quasaren:
                            {
                                // With no Camera, cam stays null and the license counts as not
                                // expired.
                                ICamera cam = null;
                                if (Camera != null)
                                {
                                    licExp = Camera.IsLicenseExpired;
                                    cam = DeviceManager.Instance.GetCamera(quasaren.Id, Camera.Path);
                                }
                                if (WPFElement == null)
                                {
                                    WPFElement = new VideoControl();
                                }

                                // The screenshot flag and the camera are cleared first, so the
                                // previous stream's settings do not carry over when the new camera
                                // is attached.
                                VideoControl.MediaElement.IsScreenShot = false;
                                VideoControl.MediaElement.Camera = null;
                                VideoControl.MediaElement.Video.IsLicenseExpired = licExp;

                                // Fisheye shot parameters are applied only when a shot is shown on
                                // an QUASAREN stream camera.
                                if (_AppObject is StreamShot && cam is QuasarenStream)
                                {
                                    VideoControl.MediaElement.IsScreenShot = true;
                                    var shot = _AppObject as StreamShot;
                                    VideoControl.MediaElement.setFishEyeParametrs(shot.RotationAngle, shot.TiltAngle, shot.Zoom);
                                }

                                // FullPath is set before the camera is assigned, so the media
                                // element already has it when the new camera arrives.
                                VideoControl.MediaElement.FullPath = _FullPath;
                                VideoControl.MediaElement.Camera = cam;

                                // The retry starts whenever no camera was found and the license is
                                // valid, including when Camera itself is null. The timer then
                                // re-reads Camera on each tick.
                                if (cam == null && !licExp)
                                {
                                    ForceSetCamera();
                                }


                                VideoControl.MediaElement.AllowOnDisplayPTZ = this.IsPTZAllowed;

                                DisplayDescriptionCamera(licExp, cam);
                            }
                            break;
                        #endregion
                        #region RTSP
                        // Only CCTVCameraSim streams are handled. The RTSP address, without its
                        // scheme, is registered with the stream's Id as the device id, and the
                        // camera is then fetched by that id and the stream name. If registration
                        // fails, the media element is left untouched and the OSD reports the
                        // stream as not found.
                        case CCTVCentral _:
                            {
                                //cam przypisujemy null, aby elementy menu i pozostale nie korzystaly z takiej kamerki
                                ICamera cam = null;
                                if (Camera != null && Camera is CCTVCameraSim)
                                {
                                    CCTVCameraSim cctvcam = Camera as CCTVCameraSim;
                                    bool isAdded = DeviceManager.Instance.AddRtspDevice(GetAdressRTSP(cctvcam.AdresRtsp), cctvcam.Login, cctvcam.Password, Camera.Id);

                                    if (isAdded)
                                    {
                                        cam = DeviceManager.Instance.GetCamera(Camera.Id, cctvcam.Stream);

                                        if (WPFElement == null)
                                        {
                                            WPFElement = new VideoControl();
                                        }

                                        VideoControl.MediaElement.Camera = null;
                                        // licExp is only set on the QUASAREN path, so it is false
                                        // here.
                                        VideoControl.MediaElement.Video.IsLicenseExpired = licExp;
                                        VideoControl.MediaElement.IsScreenShot = false;

                                        VideoControl.MediaElement.FullPath = _FullPath;
                                        VideoControl.MediaElement.AllowOnDisplayPTZ = this.IsPTZAllowed;
                                        VideoControl.MediaElement.Camera = cam;
                                    }
                                }

                                DisplayDescriptionCamera(licExp, cam);
                            }
                            break;
                            #endregion
                    }
                }
            }
            catch (Exception e)
            {
                LogsTools.AddErrorToFileWithInnerExceptions(
                    "DisplayElement ChangeDisplay " + e.Message + " " + (e.StackTrace == null ? "" : e.StackTrace), e);
            }
        }

        /// <summary>
        /// Skipped in edit mode, where the OSD shows the element's name instead. The missing-stream
        /// text is the translated "Stream not found", a new line, then the camera name, the
        /// translated "at" and the parent IP. An expired license replaces that text with the
        /// translated "noLicense".
        /// </summary>
        private void DisplayDescriptionCamera(bool isLicenseExpired, ICamera cam)
        {
            if (editedShownPanel.InEditMode)
                return;

            string errormsg = "";
            if (cam == null && Camera != null)
            {
                errormsg = String.Format("{3}{0} {1} {4} {2}", Environment.NewLine, Camera.Name,
                                         StreamParent.IP, Translation.dictionary.Instance["Stream not found"], Translation.dictionary.Instance["at"]);

                OsdText = errormsg;
            }
            else
            {
                OsdText = "";
            }

            if (isLicenseExpired)
            {
                errormsg = Translation.dictionary.Instance["noLicense"];
                OsdText = errormsg;
            }
        }

        private string GetAdressRTSP(string value)
        {
            string retval = "";

            if (value != null)
            {
                var otr = value.Trim();

                if (otr.StartsWith("rtsp://", true, System.Globalization.CultureInfo.CurrentCulture))
                    retval = otr.Remove(0, 7);
                else
                    retval = otr;
            }
            return retval;
        }

        /// <summary>
        /// Zazwyczaj ustawienie kamery na displayu następuje wraz z uruchomieniem startDisplay. 
        /// Ta metoda w każdych warunkach wymagających ponowenego ustwienia kamery na display-u wymuszona cykliczną 
        /// próbę przypisania to kamery na display.
        /// Przyczyny tej metody są następujące
        /// 1. Single: A nie skonfigurowana kamera. Konfigruacja dodana z opóźnieniem
        /// 2. Matrix: Nie było wystarczajaco dużo portów, i nie udało sie ZAKTUALIZOWAĆ kamery z opóźnieniem.
        /// 3. Fisheye (lub normalna kamera): Po zmianie pliku media teoretycznie powinno nastąpić startdisplay, ale trzeze by
        /// to dopracować również w codde quasaren. Bezpieczniej miec dłązej trwajacy cykl.
        /// </summary>
        private void ForceSetCamera()
        {
            // Only one timer exists at a time, so repeated calls while a retry runs are no-ops. It
            // ticks every 2000 ms on the dispatcher of the thread that created it, until a camera
            // is found.
            if (timerSetCamera == null)
            {
                timerSetCamera = new DispatcherTimer();
                timerSetCamera.Interval = TimeSpan.FromMilliseconds(2000);
                timerSetCamera.Tick += (sender, e) =>
                {
                    // Only QUASAREN parents are polled; for any other parent the timer keeps ticking
                    // without doing anything.
                    var quasaren = StreamParent as QUASAREN;
                    if (quasaren != null)
                    {
                        ICamera cam = null;
                        if (Camera != null)
                        {
                            cam = DeviceManager.Instance.GetCamera(quasaren.Id, Camera.Path);
                        }

                        if (VideoControl != null)
                        {
                            // The screenshot flag is cleared on every tick through the media
                            // element's dispatcher. Any exception there is swallowed.
                            VideoControl.MediaElement.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    VideoControl.MediaElement.IsScreenShot = false;
                                }
                                catch
                                {

                                }
                            }));
                        }

                        // The fisheye shot parameters are reapplied only for a StreamShot shown on
                        // a QuasarenStream camera, just as in ChangeDisplay.
                        if (_AppObject is StreamShot w && cam is QuasarenStream quasarenStream)
                        {
                            VideoControl.MediaElement.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                VideoControl.MediaElement.Camera = null;
                                VideoControl.MediaElement.IsScreenShot = true;
                                var shot = _AppObject as StreamShot;

                                VideoControl.MediaElement.setFishEyeParametrs(shot.RotationAngle, shot.TiltAngle, shot.Zoom);
                            }));
                        }
                        // Once a camera is found, it is attached together with FullPath, and the
                        // OSD is cleared unless the panel is being edited. The timer is stopped
                        // right after queuing this work, so the queued actions run after the
                        // cancel.
                        if (cam != null)
                        {
                            VideoControl.MediaElement.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                VideoControl.MediaElement.FullPath = _FullPath;
                                VideoControl.MediaElement.Camera = cam;

                                if (!editedShownPanel.InEditMode)
                                {
                                    OsdText = "";
                                }
                            }));
                            CancelSetCamera();
                        }
                    }
                };

                timerSetCamera.Start();
            }
        }

        /// <summary>
        /// Nulling the field after Stop lets a later ForceSetCamera start a new cycle. It is safe
        /// to call when no timer exists.
        /// </summary>
        private void CancelSetCamera()
        {
            if (timerSetCamera != null)
            {
                timerSetCamera.Stop();
            }
            timerSetCamera = null;
        }

        /// <summary>
        /// Fetches the parent only when none is known or its Id differs from the stream's ParentId,
        /// so repeated calls for the same stream cost nothing. A lookup that yields no SystemIP
        /// clears _AppObject, so nothing is displayed. Lookup exceptions are logged, and the old
        /// parent is kept.
        /// </summary>
        private void GetStreamParent()
        {
            if (_AppObject is Stream)
            {
                if (StreamParent == null || StreamParent.Id != ((Stream)_AppObject).ParentId)
                {
                    //nowa kamera- pobiera serverparenta
                    try
                    {
                        StreamParent = MessagesSender.Instance.GetAppObject(((Stream)_AppObject).ParentId) as SystemIP;
                        if (StreamParent == null)
                            _AppObject = null;
                    }
                    catch (Exception e)
                    {
                        LogsTools.AddErrorToFileWithInnerExceptions("GetStreamParent", e);
                    }
                }
            }
        }

        #region Make edited

        /// <summary>
        /// Entering edit mode hooks drops onto the border and shows the element name as OSD. It
        /// also records the current fisheye view as home, but only when a fisheye camera is visibly
        /// in fisheye mode; otherwise the home is cleared.
        /// </summary>
        internal override void SetEditMode()
        {
            base.SetEditMode();

            border.Drop += this.Canv_Drop;

            RefreshOsdText();

            if (this.Camera != null && this.Camera.IsFishEye
                && this.VideoControl != null && this.VideoControl.MediaElement.IsFisheyeVisible)
            {
                this.fisheyeHome = this.VideoControl.MediaElement.FishView.FisheyePosition;
            }
            else
            {
                this.fisheyeHome = null;
            }
        }

        public void RefreshOsdText()
        {
            OsdText = ToString();
        }

        /// <summary>
        /// Write-only. It forwards to the video's OSD text, so it needs VideoControl to exist.
        /// </summary>
        string OsdText
        {
            set { VideoControl.MediaElement.Video.OsdText = value; }
        }

        /// <summary>
        /// Undoes SetEditMode: unhooks the drop, clears the OSD and restores the tooltip to the
        /// element's name.
        /// </summary>
        internal override void DetachEdit()
        {

            if (border != null) border.Drop -= this.Canv_Drop;

            base.DetachEdit();

            OsdText = "";
            VideoControl.ToolTip = ToString();
        }

        /// <summary>
        /// The drop is marked handled. For each StreamElement dropped, the panel state is saved and
        /// the stream or shot is assigned, so with several dropped the last one wins. The _StreamId
        /// setter then looks the object up again by id and displays it.
        /// </summary>
        void Canv_Drop(object sender, System.Windows.DragEventArgs e)
        {
            e.Handled = true;

            if (editedShownPanel.ToolWindow != null)
            {
                var dropedElements = e.Data.GetDataPresent(typeof(List<VisualElement>)) ? e.Data.GetData(typeof(List<VisualElement>)) as List<VisualElement> : null;

                if (dropedElements != null)
                {
                    foreach (var streamElement in dropedElements.OfType<StreamElement>())
                    {
                        editedShownPanel.SaveStateOfVisualElements();

                        StreamElement se = streamElement;
                        if (se.streamShot == null)
                        {
                            var stream = streamElement._AppObject as Stream;
                            if (stream != null)
                            {
                                _AppObject = stream;
                                _StreamId = stream.Id;
                            }
                        }
                        else
                        {
                            _AppObject = se.streamShot;
                            _StreamId = se.streamShot.Id;
                        }
                    }
                }

                // Runs whenever a tool window exists, even when nothing usable was dropped.
                editedShownPanel.ToolWindow.DragedOver();
            }
        }

        #endregion
        #region Zarządzanie elementem

        [XmlIgnore]
        public override List<Order> PossibleOrders
        {
            // Returns a new empty list on every call, so this element offers no orders.
            get
            {
                var order = new List<Order>();

                return order;
            }
        }

        public void PTZCommand(PTZAdvancedOrderType Order, int nb)
        {
            PTZCommand(Order.GetOrderKind(), nb);
        }

        /// <summary>
        /// Sent only when Camera exists and is connected. The order is addressed by Camera.Id and
        /// queued with Command priority.
        /// </summary>
        private void PTZCommand(OrderKind order, int nb)
        {
            if (Camera != null && Camera.IsConnected)
            {
                OrderPacket packet = new OrderPacket(new NumericOrder(order, 0, 1000, nb), Camera.Id);
                ClientSide.ClientSide.Instance.Send(Utilities.Communication.MessageType.DeviceOrder, packet,
                                                    global::PriorityQueue.Command);
            }
        }

        /// <summary>
        /// Replaces the parent only with an object that has the same Id. The setter then reruns
        /// OnStreamParentChanged, which applies the new settings.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            if (StreamParent != null && StreamParent.Id == ob.Id)
            {
                StreamParent = ob as SystemIP;
            }
        }

        /// <summary>
        /// Handles three cases. With no device yet, it adds one on the direct or the proxy
        /// endpoint. When the proxy mode changed, it adds the device again on the other endpoint
        /// and starts the camera retry. When the mode is unchanged, it updates ports and
        /// credentials on the existing device. The proxy endpoint uses the client's ServerIP with
        /// the proxy ports.
        /// </summary>
        private void OnStreamParentChanged()
        {
            #region QUASAREN
            // Only QUASAREN parents get a device connection here; other parent types are left alone.
            if (streamParent as QUASAREN != null)
            {
                QUASAREN n = (QUASAREN)streamParent;
                IDradeRa inms = DeviceManager.Instance.GetDevice(n.Id) as IDradeRa;

                if (inms == null)
                {
                    if (!n.EnableProxy)
                    {
                        proxy = false;
                        DeviceManager.Instance.AddDradeRa(n.IP, n.Login, n.DecryptedPassword, n.Port, n.PortRtsp, n.PortPlay, 560, n.Id, false);
                    }
                    else
                    {
                        proxy = true;
                        DeviceManager.Instance.AddDradeRa(ClientSide.ClientSide.Instance.ServerIP.ToString(), n.Login,
                                                            n.DecryptedPassword, n.QUASARENProxy, n.RtspProxy, n.PlayProxy, 560, n.Id, false);
                    }
                }
                else
                {
                    if (proxy != n.EnableProxy)
                    {
                        proxy = n.EnableProxy;
                        if (n.EnableProxy)
                        {
                            DeviceManager.Instance.AddDradeRa(ClientSide.ClientSide.Instance.ServerIP.ToString(), n.Login,
                                                            n.DecryptedPassword, n.QUASARENProxy, n.RtspProxy, n.PlayProxy, 560, n.Id, false);

                            ForceSetCamera();
                        }
                        else
                        {
                            DeviceManager.Instance.AddDradeRa(n.IP, n.Login, n.DecryptedPassword, n.Port, n.PortRtsp, n.PortPlay, 560, n.Id, false);

                            ForceSetCamera();
                        }
                    }
                    else
                    {
                        if (!n.EnableProxy)
                        {
                            bool reconnect = false;

                            if (inms.RtspPort != n.PortRtsp)
                            {
                                inms.RtspPort = n.PortRtsp;
                                reconnect = true;
                            }
                            if (inms.QuasarenPort != n.Port)
                            {
                                inms.QuasarenPort = n.Port;
                                reconnect = true;
                            }
                            if (((IDeviceIP)inms).Login != n.Login)
                            {
                                ((IDeviceIP)inms).Login = n.Login;
                                reconnect = true;
                            }
                            if (((IDeviceIP)inms).Password != n.DecryptedPassword)
                            {
                                ((IDeviceIP)inms).Password = n.DecryptedPassword;
                                reconnect = true;
                            }

                            // The playback port is updated without triggering a reconnect.
                            inms.QuasarenPlaybackPort = n.PortPlay;

                            // A reconnect happens only when the RTSP or QUASAREN port, login or
                            // password actually changed.
                            if (reconnect)
                                Quasaren.Devices.DeviceIP.AsyncReconnect((IDeviceIP)inms);
                        }
                        else
                        {
                            // The proxy branch mirrors the direct one but compares against the
                            // proxy RTSP and QUASAREN ports.
                            bool reconnect = false;
                            if (inms.RtspPort != n.RtspProxy)
                            {
                                inms.RtspPort = n.RtspProxy;
                                reconnect = true;
                            }
                            if (inms.QuasarenPort != n.QUASARENProxy)
                            {
                                inms.QuasarenPort = n.QUASARENProxy;
                                reconnect = true;
                            }
                            if (((IDeviceIP)inms).Login != n.Login)
                            {
                                ((IDeviceIP)inms).Login = n.Login;
                                reconnect = true;
                            }
                            if (((IDeviceIP)inms).Password != n.DecryptedPassword)
                            {
                                ((IDeviceIP)inms).Password = n.DecryptedPassword;
                                reconnect = true;
                            }

                            inms.QuasarenPlaybackPort = n.PlayProxy;
                            if (reconnect)
                                Quasaren.Devices.DeviceIP.AsyncReconnect((IDeviceIP)inms);
                        }
                    }
                }
            }
            #endregion

        }

        /// <summary>
        /// PTZ on the display is turned off before the base delete. The retry timer is stopped
        /// afterwards so it cannot reattach a camera, and the linked StreamElements are unpicked.
        /// </summary>
        internal override void Delete()
        {
            VideoControl.MediaElement.AllowOnDisplayPTZ = false;

            base.Delete();
            CancelSetCamera();

            UnselectAllElements();
        }
        #endregion

        #region Wybór streamu

        /// <summary>
        /// Id streamu
        /// </summary>
        public long StreamId { get; set; }

        /// <summary>
        /// Setting this stores the id and looks the object up. Because &amp;&amp; binds before ||,
        /// SetDisplayedStream runs when a Stream was found or when the id is below 1 (it then
        /// receives null unless a Stream came back). A non-Stream result for an id of 1 or more
        /// replaces _AppObject without changing the display.
        /// </summary>
        [XmlIgnore]
        [UserPropertyAppObjects("Stream", typeof(Stream))]
        public long _StreamId
        {
            set
            {
                StreamId = value;
                //Pobieram obiekt na podstawie id do wyświetlenia. Jeżeli nie uda się pobrać pasującego obiektu - ustawiam wymuszam aktualizację
                _AppObject = MessagesSender.Instance.GetAppObject(StreamId);

                if (_AppObject != null && _AppObject is Stream || StreamId < 1)
                    SetDisplayedStream(_AppObject as Stream);
            }
            get { return StreamId; }
        }

        public List<long> _streamsIds { get; set; }

        public bool _EnableStreamsSelection { get; set; }

        /// <summary>
        /// A null value, or one equal to a default-constructed FisheyePosition, is stored as null,
        /// meaning no home.
        /// </summary>
        public FisheyePosition FisheyeHome
        {
            get { return this.fisheyeHome; }
            set
            {
                if (value != null && FisheyePosition.Equals(new FisheyePosition(), value) == false)
                    this.fisheyeHome = value;
                else
                    fisheyeHome = null;
            }
        }


        /// <summary>
        /// User picks set _StreamId from the selected value, which must be a long. A null selection
        /// and changes made inside SetDisplayedStream are ignored.
        /// </summary>
        private void StreamsSelecionCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!ignoreSelectionChanged)
            {
                if (StreamsSelectionCombobox.SelectedValue != null)
                {
                    _StreamId = (long)StreamsSelectionCombobox.SelectedValue;
                }
            }
        }

        private void SetStreamsSelectionComboboxVisibility(bool value)
        {
            StreamsSelectionCombobox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Lists the current user's Stream objects whose Id is in the filter's ObjectsIds. The
        /// items are cleared first, so refilling does not duplicate them.
        /// </summary>
        private void FillStreamsSelectionCombobox()
        {
            StreamsSelectionCombobox.Items.Clear();

            //W pętli przeszukuję wszystkie stream-i dostępne dla zalogowanego użytkownika
            foreach (var appObject in ClientSide.ClientSide.Instance.CurrentAppObjects.OfType<Stream>())
            {
                //Jeżeli restrykcja dla elementu wykluczyła moy streamem i jego identyfikatorem, to jest obsługiwana przez element i przeszukuję dalej
                if (StreamsIds.Contains(appObject.Id))
                {
                    StreamsSelectionCombobox.Items.Add(appObject);
                }
            }
        }
        #endregion

        /// <summary>
        /// Ustawianie Stosunku szerokosci do wysokosci
        /// </summary>
        [UserPropertyAspectRatio("AspectRatio")]
        public AspectRatioMode AspectRatio
        {
            get { return aspectRatio; }
            set
            {
                aspectRatio = value;
                switch (aspectRatio)
                {
                    case AspectRatioMode.Any:
                        ratioEnabled = false;
                        break;
                    case AspectRatioMode.PAL_4x3:
                        ratioEnabled = true;
                        widthRatio = 4;
                        heightRatio = 3;
                        break;
                    case AspectRatioMode.HD_16x9:
                        ratioEnabled = true;
                        widthRatio = 16;
                        heightRatio = 9;
                        break;
                    default:
                        break;
                }

                Width = Width;
            }
        }

        /// <summary>
        /// Leaves fullscreen, turns audio off and closes the video source, in that order. It needs
        /// VideoControl to exist.
        /// </summary>
        internal override void Unload()
        {
            SetFullscreenMode(false);
            VideoControl.MediaElement.DisableAudio();
            ((MediaElementBase)VideoControl.MediaElement.Video).Close();
        }

        /// <summary>
        /// Informuje, czy dostępny jest wybór streama
        /// </summary>
        private bool IsStreamSelectionEnabled
        {
            // Visibility of the combobox follows the filter's UseFilter flag.
            get
            {
                return streamsSelectionFilter.UseFilter;
            }
        }

        /// <summary>
        /// Zwraca listę identyfikatorów streamów dostępnych do wyboru dla użytkownika
        /// </summary>
        private List<long> StreamsIds
        {
            get
            {
                return streamsSelectionFilter.ObjectsIds;
            }
        }

        /// <summary>
        /// This flag and the next two are true when a restriction of the matching type exists. They
        /// are evaluated on each read, so ChangeDisplay picks up the current PTZ restriction every
        /// time it runs.
        /// </summary>
        private bool IsPTZAllowed
        {
            get
            {
                return ObtainRestrictions().Exists(x => x.Type == RestrictionType.IsPTZAllowed);
            }
        }

        private bool IsVolumeAllowed
        {
            get
            {
                return ObtainRestrictions().Exists(x => x.Type == RestrictionType.IsVolumeAllowed);
            }
        }

        private bool IsMicrophoneAllowed
        {
            get
            {
                return ObtainRestrictions().Exists(x => x.Type == RestrictionType.IsMicrophoneAllowed);
            }
        }

        public override string TranslatedTypeName
        {
            get
            {
                return VisualElementTools.ObtainTranslatedTypeName(this.GetType());
            }
        }

        /// <summary>
        /// The translated type name followed by the sequence number. It serves as the tooltip and
        /// as the edit-mode OSD text.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} {1}", TranslatedTypeName, SequenceNumber);
        }
    }
}
