namespace Calsavex.NIS.Common
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Calsavex.NIS.Common.Comunication;
    
    /// <summary>
    /// Base class for location device element.
    /// </summary>
    [System.Serializable]
    public class AscomNismLocationDeviceElement : AlarmableElement, IImages
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether location has active assistance call.
        /// </summary>
        public bool HasAsistence
        {
            // An assistance call counts only while the assistenceCall state is active.
            get
            {
                return this.HasActive(State.assistenceCall);
            }
        }

        /// <summary>
        /// Gets a value indicating whether location has active emergency call, i.e. critical medical call.
        /// </summary>
        public bool HasEmergency
        {
            get
            {
                // The emergency flag is the generic alarm state, so any active alarm counts as a
                // critical medical call.
                return this.HasActive(State.alarm);
            }
        }

        /// <summary>
        /// Gets a value indicating whether location has active medical call.
        /// </summary>
        public bool HasMedicalCall
        {
            get
            {
                return this.HasActive(State.medicalCall);
            }
        }
        #endregion

        /// <summary>
        /// Defines actions that will be taken when alarmable element is notified that it's state has changed.
        /// </summary>
        /// <param name="packet">Packet that holds state and source object that changed its state.</param>
        /// <remarks>
        /// This method updates element's list of current states and starts or stops the animation when needed.
        /// </remarks>
        public override void OnNewState(StateChangePacket packet)
        {
            // The base class updates the state list first, so the animation check below sees the
            // new state.
            base.OnNewState(packet);

            // Packets for other objects are ignored, as is any packet while no object is attached.
            if (this.appObject != null)
            {
                if (this.appObject.Id == packet.AppObId)
                {
                    // Only these four new states start or stop the animation. Any other state
                    // change leaves the animation running or stopped as it was.
                    if ((packet.NewState == State.unknown) 
                        || packet.NewState == State.alarmProgram 
                        || packet.NewState == State.noLicense
                        || packet.NewState == State.staffPresence)
                    {
                        this.StartOrStopAnimation();
                    }
                }
            }
        }

        /// <summary>
        /// Gets image that underlines alarm state.
        /// </summary>
        protected override BitmapImage AlarmImage
        {
            get
            {
                return base.AlarmImage;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AscomNismLocationDeviceElement"/> class.
        /// </summary>
        public AscomNismLocationDeviceElement()
        {
            this.ImagePath = @"Ascom\NISM\Location\";
            this.ImageFolder = "Default";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AscomNismLocationDeviceElement"/> class.
        /// </summary>
        /// <param name="loc">Location service.</param>
        public AscomNismLocationDeviceElement(AscomNismLocation loc)
            : this()
        {
            this.appObject = loc;
        }

        /// <summary>
        /// Gets normal image.
        /// </summary>
        protected override BitmapImage NormalImage
        {
            get { return this.ObtainImage("normal"); }
        }

        /// <summary>
        /// Initializes bitmap entries.
        /// </summary>
        protected override void InitImages()
        {
            this.bitmapEntries.Add("noCom");
            this.bitmapEntries.Add("damage");
            this.bitmapEntries.Add("alarm");
            this.bitmapEntries.Add("normal");
            this.bitmapEntries.Add("techAlarm");
            this.bitmapEntries.Add("service");
        }

        /// <summary>
        /// Only an update for the same object replaces the held object and rebuilds the tooltip.
        /// </summary>
        public override void DevChanged(AppObject ob)
        {
            // The null-conditional means nothing is done when no object is attached yet.
            if (this._AppObject?.Id == ob.Id)
            {
                this._AppObject = ob;
                if (this._AppObject != null)
                {
                    if (this.WPFElement != null)
                    {
                        // The tooltip is a WPF object, so it is built and assigned on the
                        // dispatcher thread, not the calling thread.
                        Tools.DispatcherBeginInvoke(() => this.WPFElement.ToolTip = this.GetToolTip(), DispatcherPriority.Normal);
                    }
                }
            }
        }

        /// <summary>
        /// Translates location type to string representation.
        /// </summary>
        /// <returns>String representation of the location type.</returns>
        private string GetLocationType()
        {
            string locType = "";
            // Derived types must be tested before any base type, or they would get its label.
            // Anything unmatched is labeled "Location".
            if (this._AppObject is AscomNismBuilding)
            {
                locType = Translation.dictionary.Instance["Building"];
            }
            else if (this._AppObject is AscomNismFloor)
            {
                locType = Translation.dictionary.Instance["Floor"];
            }
            else if (this._AppObject is AscomNismCorridor)
            {
                locType = Translation.dictionary.Instance["Corridor"];
            }
            else if (this._AppObject is AscomNismRoom)
            {
                locType = Translation.dictionary.Instance["Room"];
            }
            else if (this._AppObject is AscomNismBed)
            {
                locType = Translation.dictionary.Instance["Bed"];
            }
            else if (this._AppObject is AscomNismToilet)
            {
                locType = Translation.dictionary.Instance["Toilet"];
            }
            else
            {
                locType = Translation.dictionary.Instance["Location"];
            }

            return locType;
        }

        /// <summary>
        /// Creates tool tip for the element when called. Intended to be called some time after element is constructed.
        /// </summary>
        /// <returns>Tool tip.</returns>
        protected override ToolTip GetToolTip()
        {
            if (this._AppObject != null)
            {
                // The cast assumes the held object is an AscomNismLocation. The tooltip has three
                // lines: location name, name, and translated type.
                var toolTip = ZonesHelper.GetToolTip(Translation.dictionary.Instance["Location name"] + ": "
                            + ((AscomNismLocation)_AppObject).LocationName + Environment.NewLine
                            + Translation.dictionary.Instance[Translation.Texts.Name] + ": " + _AppObject.Name + Environment.NewLine
                            + Translation.dictionary.Instance["Type"] + ": " + GetLocationType());
                return toolTip;
            }

            // An empty tooltip is returned when no object is attached, so the caller always
            // receives a tooltip.
            return ZonesHelper.GetToolTip("");
        }

        /// <summary>
        /// Redraws with current state.
        /// </summary>
        protected override void RedrawAction()
        {
            // Alarm outranks damage, which outranks technical alarm, which outranks service.
            // Subclasses that override this may use a different order.
            if (this.HasActive(State.alarm))
            {
                this.SetImageSourceAsync(this.AlarmImage);
            }
            else if (this.HasActive(State.damage))
            {
                this.SetImageSourceAsync(this.ObtainImage("damage"));
            }
            else if (this.HasActive(State.techAlarm))
            {
                this.SetImageSourceAsync(this.ObtainImage("techAlarm"));
            }
            else if (this.HasActive(State.service))
            {
                this.SetImageSourceAsync(this.ObtainImage("service"));
            }
            else
            {
                this.SetImageSourceAsync(this.NormalImage);
            }
        }
    }
}
