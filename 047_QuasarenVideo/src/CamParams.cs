/*
 * Holds the settings of one video window: its rectangle, border size and colours, overlay text,
 * playback control and the camera shown in it, plus a decoder buffer created on first use.
 * Assigning a camera stops the fisheye joystick worker, releases an outgoing virtual camera, sets
 * the buffer's flush mode and copies the device and camera ids from the new camera. Fisheye view
 * control works on a shared FisheyePosition. Absolute, relative and default moves first load the
 * tilt and rotation limits for the camera's mount. Joystick input stores the latest speeds in
 * fields and starts a background thread that turns them into relative moves about every 10 ms,
 * stopping 10 seconds after the last command. Fields marked NonSerialized hold runtime-only state.
 */
using Quasaren.Common.Base;
using Quasaren.Common.Base.Fisheye;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.PTZ;
using static Quasaren.Common.Root;
using Quasaren.Common.Static;
using Quasaren.Devices.PCI;
using Quasaren.Forms.NBase_GUI;
using System;
using System.Drawing;
using System.Threading;
using System.Xml.Serialization;
using Quasaren.Common.Interfaces;

namespace Quasaren.Video
{
	/// <summary>
	/// Klasse zum Speichern von einer Kameravorlagen
	/// </summary>
	[Serializable]
    public class CamParams : Quasaren.Common.Interfaces.IVideoParams, Quasaren.Common.Interfaces.IConfigurationSave
    {
        /// <summary>
        /// Length of the window, in seconds, after the last PTZ speed timestamp during which
        /// IgnoreVideoBuffering reports true.
        /// </summary>
        public const double PTZ_CONTROLLED_BY_USER_TIMEOUT_SECS = 3;
        
        /// <summary>
        /// Last settings-change stamp seen by IsCameraSettingsChanged. Starting at MinValue makes
        /// the first check return true unless the camera's stamp is also MinValue.
        /// </summary>
        [NonSerialized]  private DateTime lastTimestampsettingsChanged = DateTime.MinValue;
        private bool isFocused = false;
        private bool isActive = false;
        private PlayBack playBackControl = new PlayBack();
        private int deviceId = -1;
        private int cameraId = -1;
        private int index = -1;
        private VideoText textVideo = new VideoText();
        private Color borderFirstColor = Color.Green;
        private Color borderSecondColor = Color.Gray;
        [NonSerialized]  private ICamera icamera = null;
        private RectangleF windowF = new RectangleF();
        [NonSerialized] private OsdTextList osdText;
        private FisheyePosition fisheyePosition;
        /// <summary>
        /// Joystick worker thread. It is null when no worker runs, and the worker sets it back to
        /// null on exit, so StartFishPtz never starts a second one.
        /// </summary>
        [NonSerialized] private Thread thrFishPtz;
        [NonSerialized] private bool runPtz = false;
        /// <summary>
        /// Time of the last FisheyeMoveJoy call. The worker quits once this is more than 10 seconds
        /// old.
        /// </summary>
        [NonSerialized] private DateTime lastPtzCommand;
        /// <summary>
        /// Latest joystick speeds, read by the worker on every pass. A nonzero value replaces the
        /// current axis speed, while zero lets that speed decay.
        /// </summary>
        [NonSerialized] private double lx;
        [NonSerialized] private double ly;
        [NonSerialized] private double lz;
        
        private float borderSize;
        [NonSerialized] private DecoderBuffer buffer;

        public CamParams()
		{
			
		}

		/// <summary>
		/// Sets the window rectangle, border width, both colours and index through their
		/// properties. The colours pass through the Colour conversion used by the border
		/// properties.
		/// </summary>
		public void SetCamParams(float x,
			float y,
			float width,
			float height,
			float borderWidth, 
			Color firstColor, 
			Color secondColor,
			int index)
		{
            WindowF = new RectangleF(x, y, width, height);
            BorderSize = borderWidth;
            BorderFirstColor = (Colour)firstColor;
            BorderSecondColor = (Colour)secondColor;
            Index = index;
        }

		[XmlIgnore]
		public DecoderBuffer Buffer
		{
			get
			{
                // Created on first access with overload flushing off and audio delay on. The
                // Icamera setter later switches FlushOverloadingOn depending on the camera being
                // replaced.
                if (buffer == null)
                    buffer = new DecoderBuffer()
                    {
                        FlushOverloadingOn = false,
                        UseAudioDelay = true
                    };
				return buffer;
			}
		}

        [XmlIgnore]
        public bool IgnoreVideoBuffering
        {
            get
            {
                // Negates Time.IsTimeout for the 3-second window, so it is true while the last PTZ
                // speed timestamp is still recent.
                return !Time.IsTimeout(PTZ_CONTROLLED_BY_USER_TIMEOUT_SECS, TextVideo.timeLastPtzSpeed);
            }
            set
            {
                // True stamps the current time and restarts the window. False stores MinValue, the
                // oldest possible time.
                if(value)
                    TextVideo.timeLastPtzSpeed = System.DateTime.Now;
                else
                    TextVideo.timeLastPtzSpeed = DateTime.MinValue;

            }
        }

        [XmlIgnore]
        public bool IsFocused
        {
            get { return isFocused; }
            set { isFocused = value; }
        }

        [XmlIgnore]
        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        [XmlIgnore]
        public PlayBack PlayBackControl
        {
            get 
            {
                // Recreated whenever it is null, for example after the setter was given null.
                if (playBackControl == null)
                    playBackControl = new PlayBack();
                return playBackControl; 
            }
            set { playBackControl = value; }
        }

		/// <summary>
		/// QuasarenID von dem Device
		/// </summary>
		public int DeviceId
		{
			get
			{
				return deviceId;
			}

			set
			{
				deviceId = value;
			}
		}

		/// <summary>
		/// QuasarenID von der Kamera
		/// </summary>
		public int CameraId
		{
			get
			{
				return cameraId;
			}

			set
			{
				cameraId = value;
			}
		}

		/// <summary>
		/// Index von CamParams
		/// </summary>
		public int Index
		{
			get
			{
				return index;
			}

			set
			{
				index = value;
			}
		}

		public VideoText TextVideo
		{
			get
			{
				return textVideo;
			}

			set
			{
				textVideo = value;
			}
		}

        [XmlIgnore]
        public OsdTextList OsdText
        {
            get
            {
                return osdText;
            }

            set
            {
                osdText = value;
            }
        }

		public float BorderSize
		{
			get { return borderSize; }
			set { borderSize = value; }
		}

		/// <summary>
		/// Farbe der ersten Rahmetell
		/// </summary>
		[XmlIgnore]
		public Colour BorderFirstColor
		{
			get
			{
                // The colour is stored as System.Drawing.Color and converted to Colour on each
                // read and back on each write.
                return (Colour)borderFirstColor;
            }
			set
			{
                borderFirstColor = (Color)value;
            }
		}

		/// <summary>
		/// Farbe der zweiten Rahmenteils
		/// </summary>
		[XmlIgnore]
		public Colour BorderSecondColor
		{
			get
			{
                return (Colour)borderSecondColor;
            }
			set
			{
                borderSecondColor = (Color)value;
            }
		}

		/// <summary>
        /// Access to the ICamera interface
		/// </summary>
		[XmlIgnore]
		public ICamera Icamera
		{
            get
            {
                // A camera that is a QuasarenObject and has been disposed is dropped here, so
                // callers get null instead of a disposed camera.
                QuasarenObject quasarenObj = icamera as QuasarenObject;
                if (quasarenObj != null)
                {
                    if (quasarenObj.IsDisposed)
                    icamera = null;

                } 
                return icamera;
            }
            set
            {
                // Reassigning the same camera does nothing, so the worker, the buffer and the ids
                // stay untouched.
                if (icamera != value)
                {
                    // Wenn schon eine Kamera existiert -> Fishmyfy-Thread beenden
                    StopFishPtz();

                    // Tests the outgoing camera, not the new one. A virtual camera being replaced
                    // is released and overload flushing is turned off. Any other outgoing camera,
                    // including null, turns flushing on.
                    if (icamera is IVirtualCamera)
                    {
                        PlaybackContainer.ReleaseVirtualCamera((IVirtualCamera)icamera);
                        Buffer.FlushOverloadingOn = false;
                    }
                    else
                    {
                        Buffer.FlushOverloadingOn = true;
                    }

                    icamera = value;

                    // QuasarenName im CamParams aktualisieren
                    if (value != null)
                    {
                        // Ids come from the new camera. Assigning null keeps the previous DeviceId
                        // and CameraId.
                        deviceId = value.Device.QuasarenId;
                        cameraId = value.QuasarenId;
                    }
                }
            }
		}

        [XmlIgnore]
        public IVirtualCamera VirtualCamera
        {
            // Reads the field directly and skips the disposed check done by Icamera.
            get { return icamera as IVirtualCamera; }
        }

		/// <summary>
		/// Koordinaten und Maß der GroupView 
		/// </summary>
		public RectangleF WindowF
		{
            get { return windowF; }
			set
			{
                windowF = value;

            }
		}

		public bool IsDsCaptureFilter
		{
            get { return( Icamera is IVideoCaptureDSFilter);  }
		}

		public bool IsForceDecoding
		{
			get
			{
                // True only when the camera's device is an AVCard with UseSoftwareDecoder set. A
                // missing camera or any other device gives false.
                if(Icamera!= null && Icamera.Device is AVCard)
                    if (((AVCard)Icamera.Device).UseSoftwareDecoder)
						return true;
				return false;
			}
		}

		public bool IsFileReader
		{
            get { return (Icamera is IFilePlayerChannel); }
		}

		public bool IsCameraSettingsChanged()
		{
            // With no camera the result is false and the stored stamp stays as it is.
            if (Icamera == null)
                return false;
            else if (Icamera.CameraStats.TimeStampSettingsChanged != lastTimestampsettingsChanged)
            {
                // Storing the stamp makes each change report true exactly once. Later calls return
                // false until the camera's stamp changes again.
                lastTimestampsettingsChanged = Icamera.CameraStats.TimeStampSettingsChanged;
                return true;
            }
            return false;
		}

		public override string ToString()
		{
            // Gives "Index: camera". For example, index 3 with no camera gives "3: ".
            return string.Format("{0}: {1}", Index, Icamera);
		}

		public void SetPosition(CamParams tmp)
		{
            // Copies only the window rectangle, leaving every other setting alone.
            windowF = tmp.windowF;
		}

        public FisheyePosition FisheyePosition
        {
            get
            {
                // Created on first access, so callers never get null here.
                if (fisheyePosition == null)
                    fisheyePosition = new FisheyePosition();
                return fisheyePosition;
            }
            set
            {
                fisheyePosition = value;
            }
        }
        /// <summary>
        /// Liefert die Paramter des Fischeye-Cam
        /// </summary>
        public FisheyeParameters FisheyeParams
        {
            get
            {
                // A camera that is not IFisheye gets a fresh default FisheyeParameters on every
                // call, and its Mount decides the limits and the rotation direction.
                IFisheye fishCam = icamera as IFisheye;
                if (fishCam != null)
                    return fishCam.Params;
                return new FisheyeParameters();
            }
        }

        /// <summary>
        /// Verschiebt die Kamera um die angegebenen Versätze
        /// </summary>
        /// <param name="rotationAngle">Drehung</param>
        /// <param name="tiltAngle">Kippung</param>
        /// <param name="zoom">Zoom</param>
        public void FisheyeMoveRelative(double rotationAngle, double tiltAngle, double zoom)
        {
            // Loads the limits for the current mount before the position is changed.
            UpdateMountParameters();

            // Zoom changes first, so the rotation and tilt steps scale with the new zoom. For
            // example, zoom 2 plus 0.5 gives 2.5, and a rotation of 0.1 then adds 0.25 times the
            // direction.
            FisheyePosition.Zoom += zoom ;
            FisheyePosition.RotationAngle += rotationAngle * FisheyePosition.Zoom * RotateDirection;
            FisheyePosition.TiltAngle += tiltAngle * FisheyePosition.Zoom;
        }

        /// <summary>
        /// Verfährt die Kamera an eine absolute Positionen
        /// </summary>
        /// <param name="rotationAngle">Ausrichtungswinkel</param>
        /// <param name="tiltAngle">Kippwinkel</param>
        /// <param name="zoom">Vergrößerungsfaktor</param>
        public void FisheyeMoveAbsolute(double rotationAngle, double tiltAngle, double zoom)
        {
            UpdateMountParameters();

            // The absolute rotation is also multiplied by the direction, so a wall mount stores
            // the negated angle.
            FisheyePosition.RotationAngle = rotationAngle * RotateDirection;
            FisheyePosition.TiltAngle = tiltAngle;
            FisheyePosition.Zoom = zoom;
        }

        /// <summary>
        /// Rotationsrichtung im Bildinhalt hängt von der Montageart ab:
        /// Deckenmontage ist die Rotation in uhrzeigerrichtung
        /// Wandmontage dagegen im uhrzeigergegenrichtung.
        /// </summary>
        private int RotateDirection
        {
            // Wall mount gives -1. Every other mount gives 1.
            get => FisheyeParams.Mount == FisheyeMount.Wall ? -1 : 1;
        }

        public bool IsFisheye
        {
            get
            {
                // Decided by the PTZ interface's own flag, not by whether the camera implements
                // IFisheye.
                ICameraPTZ cam = icamera as ICameraPTZ;
                if (cam != null)
                    return cam.IsFisheye;
                return false;
            }
        }

        public void FisheyeSetDefaultLocation()
        {
            UpdateMountParameters();

            FisheyePosition = new FisheyePosition();

            // The new default position starts at tilt 0 and zoom 2.
            FisheyePosition.TiltAngle = 0;
            FisheyePosition.Zoom = 2;
        }

        private void UpdateMountParameters()
        {
            // Top: tilt 0 to π/2 with full-circle rotation. Side: tilt and rotation both span -π/2
            // to π/2. Wall: tilt -π/2 to 0 with full-circle rotation. Any other mount leaves the
            // limits unchanged.
            switch (FisheyeParams.Mount)
            {
                case FisheyeMount.Top:
                    FisheyePosition.TiltAngleMax = Math.PI / 2;
                    FisheyePosition.TiltAngleMin = 0;
                    FisheyePosition.RotationAngleFrom = 0;
                    FisheyePosition.RotationAngleTo = 2 * Math.PI;
                    break;
                case FisheyeMount.Side:
                    FisheyePosition.TiltAngleMax = Math.PI / 2;
                    FisheyePosition.TiltAngleMin = -Math.PI / 2;
                    FisheyePosition.RotationAngleFrom = -Math.PI / 2;
                    FisheyePosition.RotationAngleTo = Math.PI / 2;
                    break;

                case FisheyeMount.Wall:
                    FisheyePosition.TiltAngleMax = 0;
                    FisheyePosition.TiltAngleMin = -Math.PI / 2;
                    FisheyePosition.RotationAngleFrom = 0;
                    FisheyePosition.RotationAngleTo = 2 * Math.PI;
                    break;
            }
        }

        public void FisheyeMoveJoy(double x, double y, double z)
        {
            // Records the time and speeds before making sure a worker runs. While a worker is
            // already running, calls only refresh these fields.
            lastPtzCommand = DateTime.Now;
            lx = x;
            ly = y;
            lz = z;
            StartFishPtz();
        }

        private void StartFishPtz()
        {
            // Creates a thread only when none exists. runPtz is set before Start so the loop does
            // not exit at once. Background threads do not keep the process alive.
            if (thrFishPtz == null)
            {
                thrFishPtz = new Thread(FishWorker);
                thrFishPtz.IsBackground = true;
                runPtz = true;
                thrFishPtz.Start();
            }
        }

        private void StopFishPtz()
        {
            // Only clears the flag. The worker sees it on its next pass and clears thrFishPtz
            // itself.
            runPtz = false;
        }

        private void FishWorker()
        {
            double rotate = 0;
            double tilt = 0;
            double zoom = 0;
            DateTime lastMove = DateTime.Now;
            DateTime now;

            double speedX = 0;
            double speedY = 0;
            double speedZ = 0;
            // Decay rate per second, applied in proportion to the current speed by CalculateStop.
            int stopping = 8;   // velocity decrease/sec

            while (runPtz)
            {
                try
                {
                    now = DateTime.Now;
                    // Elapsed time since the last applied move. It keeps growing across failed
                    // passes, so the next step covers the gap.
                    int ms = (int)(now - lastMove).TotalMilliseconds;

                    // Each axis works the same way: a held joystick value is used as the speed
                    // directly, and a released axis slows down gradually instead of stopping at
                    // once.
                    if (lx != 0)
                        speedX = lx;
                    else
                        speedX = CalculateStop(speedX, stopping, ms);

                    if (ly != 0)
                        speedY = ly;
                    else
                        speedY = CalculateStop(speedY, stopping, ms);

                    if (lz != 0)
                        speedZ = lz;
                    else
                        speedZ = CalculateStop(speedZ, stopping, ms);

                    rotate = CalculateRotateAngle(speedX, ms);
                    tilt = CalculateTiltAngle(speedY, ms);
                    zoom = CalculateZoomStep(speedZ, ms);

                    // Stop when lastPtzCommand > 10 sec.
                    if (lastPtzCommand.AddSeconds(10) < DateTime.Now)
                    {
                        StopFishPtz();
                        break;
                    }

                    FisheyeMoveRelative(rotate, tilt, zoom);
                    // Advanced only after a successful move, because an exception skips this line.
                    lastMove = now;
                }
                catch (Exception)
                {
                }

                // Pause of about 10 ms between passes, which sets the typical ms value used in the
                // step formulas.
                Thread.Sleep(10);
            }

            // Cleared so that a later FisheyeMoveJoy can start a new worker.
            thrFishPtz = null;
        }

        private double CalculateRotateAngle(double speed, int timeInMs)
        {
            // At speed 1, rotation covers π radians per second.
            return CalculateStep(speed, Math.PI, timeInMs);
        }

        private double CalculateTiltAngle(double speed, int timeInMs)
        {
            // Tilt covers π/2 per second at speed 1, or π for a side mount.
            double max = Math.PI / 2;
            if (FisheyeParams.Mount == FisheyeMount.Side)
                max = Math.PI;
            return CalculateStep(speed, max, timeInMs);
        }

        private double CalculateZoomStep(double speed, int timeInMs)
        {
            // At speed 1, zoom changes by 2/3 per second.
            return CalculateStep(speed, 2.0 / 3.0, timeInMs);
        }

        private double CalculateStep(double speed, double valOnSec, int timeInMs)
        {
            // Step equals speed times the elapsed share of one second times the per-second amount.
            // For example, speed 0.5 over 10 ms with π gives 0.5·0.01·π ≈ 0.0157.
            double ret = speed * (timeInMs * valOnSec / 1000);
            // Steps smaller than 0.001 in magnitude become 0. For example, zoom speed 0.02 over 10
            // ms gives about 0.00013, which is dropped. This ends a decaying axis even though its
            // speed never reaches exactly zero.
            if (ret != 0 && Math.Abs(ret) < 0.001)
                ret = 0;
            return ret;
        }

        private double CalculateStop(double speed, double valOnSec, int timeInMs)
        {
            if (speed > 0)
            {
                // Each pass takes ms·8/1000 of the current magnitude. At 10 ms that is 8 percent,
                // so 1.0 becomes 0.92 and then 0.8464. At 125 ms or more the whole speed is
                // removed and it clamps to 0.
                speed -= timeInMs * valOnSec / 1000 * Math.Abs(speed);
                if (speed < 0)
                    speed = 0;
            }
            else if (speed < 0)
            {
                // Mirror of the positive branch for negative speeds, clamping at 0 from below.
                speed += timeInMs * valOnSec / 1000 * Math.Abs(speed);
                if (speed > 0)
                    speed = 0;
            }
            return speed;
        }

        public void CopyDataFrom(CamParams cam)
        {
            // Assigns references, not clones, so both CamParams share one FisheyePosition and one
            // VideoText afterwards.
            FisheyePosition = cam.FisheyePosition;
            textVideo = cam.textVideo;
        }

        ///<summary>
        ///Klasse zum Speichern eines Videotextes mit Position und Farbe
        ///</summary>
        [Serializable]
        public class VideoText : Quasaren.Common.Interfaces.IConfigurationSave
        {
            /// <summary>
            /// Timestamp read and written by IgnoreVideoBuffering. It starts at MinValue and is not
            /// serialized.
            /// </summary>
            [NonSerialized] internal DateTime timeLastPtzSpeed;
            private float x;
            private float y;
            /// <summary>
            /// Defaults to white and is exposed as Colour through a cast in each direction.
            /// </summary>
            private Color color = System.Drawing.Color.White;
            private string text;

            public float X
            {
                get
                {
                    return x;
                }

                set
                {
                    x = value;
                }
            }

            public float Y
            {
                get
                {
                    return y;
                }

                set
                {
                    y = value;
                }
            }

            public Colour Color
            {
                get
                {
                    return (Colour)color;
                }

                set
                {
                    color = (System.Drawing.Color)value;
                }
            }

            public string Text
            {
                get
                {
                    return text;
                }

                set
                {
                    text = value;
                }
            }
        }
    }
}
