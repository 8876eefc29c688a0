using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.Linq;


using Quasaren.Globalizator;

using Quasaren.Common;
using Quasaren.Common.Base;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.Devices;




using Quasaren.Forms.NBase_GUI.Forms;
using System.Windows.Forms;


using Quasaren.Common.Static;
namespace Quasaren.Devices
{
    /// <summary>Base class for Video Encoding devices</summary>
    [Serializable()]
    public abstract class VideoEncoderIP : DeviceIP, IDeviceVideo, IDIOControl
    {
        /// <summary>
        /// Default texts. The static constructor passes this type to
        /// Globalizator.TranslateStaticStrings before any instance exists.
        /// </summary>
        public static String text_videoEncoderIPAddress = "Address IP: ";
        public static String text_videoEncoderIPDescription = "Description: ";
        public static String text_videoEncoderIPChannels = "Channels: Is ";
        public static String text_videoEncoderIPBeginClosing = " : Begin closing.";
        public static String text_videoEncoderIPEndClosing = " : End closing.";

        static VideoEncoderIP()
        {
            Globalizator.Globalizator.TranslateStaticStrings(typeof(VideoEncoderIP), "");
        }


        /// <summary></summary>
        [Serializable()]
        protected class Variables
        {
            /// <summary>Number of channels</summary>
            public int chnCount = 0;
        }
        /// <summary>Variables</summary>
        protected Variables var = new Variables();


        /// <summary>List of cameras</summary>
        protected List<ICamera> cameras;

        bool videoOnDemand = false;

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Status information")]
        public override int ChannelsCount
        {
            get
            {
                return Cameras.Count;
            }
        }

        [XmlIgnore]
        public override List<IChannel> Channels
        {
            get
            {
                // Builds a new list on each call. Adding to or removing from it does not change
                // Cameras.
                List<IChannel> list = new List<IChannel>();
                foreach (IChannel camera in Cameras) list.Add(camera);
                return list;
            }
        }

        protected abstract ICamera CreateDefaultCamera();

        /// <summary>Constructor.<para>Creates the object and assigns owner.</para></summary>
        /// <param name="owner">Object owner.</param>
        /// <param name="chn">Number of chanels.</param>
        public VideoEncoderIP(QuasarenObject owner, int chn) : base(owner)
        {
            Globalizator.Globalizator.TranslateStrings(this, "");

            var.chnCount = chn;
            BuildCameras();
        }
        
        /// <summary>Dispose.</summary>
        /// <param name="disposing">disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                if (Channels != null)
                {
                    // Each channel is cast to CameraChannel. A camera of any other type throws
                    // InvalidCastException here.
                    foreach (CameraChannel camera in Channels) camera.Dispose();
                }
                
            }
            base.Dispose(disposing);
        }

        /// <summary>EVENT METHOD: Occurs after deviceIP is created.</summary>
        /// <param name="cam">created devices IP.</param>
        protected virtual void OnCameraCreated(ICamera cam) { }

        protected ReturnCode CreateEventsStream(Type eventStreamType) { return ReturnCode.OK; }

        /// <summary>Creates and initializes the Camera object.</summary>
        protected ReturnCode BuildCameras()
        {
            // A null camera is skipped, so Cameras can end up with fewer than chn entries. A
            // TargetInvocationException is shown to the user and the loop goes on. Any other
            // exception escapes the constructor.
            for(int i=0; i<var.chnCount; i++)
            {
                try
                {
                    ICamera cam = CreateDefaultCamera();
                    if (cam != null)
                    {
                        OnCameraCreated(cam);
                        Cameras.Add(cam);
                    }
                    
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    NMessageBox.ShowF(ex.InnerException.Message);
                    continue;
                }
            }
            return ReturnCode.OK;
        }

        /// <summary>Creates the DIO.</summary>
        protected virtual void CreateDIO(int cntInputs, int cntOutputs)
        {
            DIO = new Common.Base.DIO.DInOut(this, cntInputs, cntOutputs);
        }

        /// <summary>Initializes the objects.</summary>
        protected sealed override ReturnCode InitializeObjects()
        {
            return ReturnCode.OK;
        }

        /// <summary>Executes the run all cameras action.</summary>
        public override ReturnCode RunAllCameras()
        {
            // Connects first when needed. The loop stops at the first camera whose PlayLive
            // returns a negative code: cameras before it stay enabled and live, and later ones are
            // left as they were.
            ReturnCode ret = ReturnCode.OK;
            if (!IsConnected) ret = Connect();
            if (ret == ReturnCode.OK)
                if (Cameras != null)
                {
                    lock (this)
                    {
                        foreach (ICamera camera in Cameras)
                        {
                            camera.Enabled = true;
                            if (camera.State == ECameraState.READY) camera.InitCamera();
                            if ((int)camera.PlayLive() < 0) return ReturnCode.FailedToRunLiveVideo;
                        }
                    }
                }
            return ret;
        }

        /// <summary>Selects the channel.</summary>
        /// <param name="chn">The channel.</param>
        /// <returns></returns>
        public override ICamera GetCamera(int chn)
        {
            // chn must not be negative, since a negative index throws ArgumentOutOfRangeException.
            // Indices at or past the count return null.
            if (chn < Cameras.Count) return Cameras[chn];
            else return null;
        }

        [NonSerialized()] protected NDecoder decoder;
        /// <summary>Gets the decoder.</summary>
        /// <value>The decoder.</value>
        public override IDecoder Decoder { get { return decoder; } }

        /// <summary>Gets list of Camera.</summary>
        /// <value>Camera.</value>
        [XmlIgnore]
        public List<ICamera> Cameras
        {
            get
            {
                // Created on first access, so this property never returns null.
                if (cameras == null)
                {
                    cameras = new List<ICamera>();
                }
                return cameras;
            }
        }

        public virtual bool VideoOnDemand
        {
            get { return videoOnDemand; }
            set { videoOnDemand = value; }
        }

        public virtual bool IsVODsupported
        {
            get { return false; }
        }

        public override void ChannelAdd(IChannel chn)
        {
            var camera = chn as ICamera;
            if (camera != null)
            {
                lock (LockObject)
                {
                    Cameras.Add(camera);
                }
                // The stamp is set only after a camera was actually added.
                ConfigStamp = DateTime.Now;
            }
        }

        public override bool ChannelRemove(IChannel chn)
        {
            var camera = chn as ICamera;
            if (camera != null)
            {
                lock (LockObject)
                {
                    // Refuses to remove the last remaining camera. Also returns false when the
                    // camera is not in the list. In both cases ConfigStamp is left unchanged.
                    if (!((Cameras.Count > 1) && Cameras.Remove(camera)))
                    {
                        return false;                        
                    }
                }
                ConfigStamp = DateTime.Now;
                return true;
            }
            return false;
        }

        /// <summary>Initialization, connection to the device and configuring it to get the video (if possible).<para>The device is being of type ENCODER VIDEO. It has many channels. Many clients(QUASAREN/Viewer/Server) can connect to the same device of this type. During first connection device is initializing and during every next connection device can return cached configuration.</para></summary>
        /// <returns></returns>
        public override ReturnCode InitDevice()
        {
            // Only these three states attempt Connect. In any other state the method returns
            // DeviceIsNotInitialized and leaves the state as it is.
            ReturnCode r_val = ReturnCode.DeviceIsNotInitialized;
            if (varDeviceIP.state == DeviceIPState.NOT_CREATED || varDeviceIP.state == DeviceIPState.NOT_INITIALIZED || varDeviceIP.state == DeviceIPState.NOT_SET)
            {
                r_val = this.Connect();
                if (r_val != ReturnCode.OK) this.State = DeviceIPState.NOT_INITIALIZED;
            }
            return r_val;
        }

        /// <SUMMARY>Access to QUASAREN OPEN operation.</SUMMARY>
        /// <param name="cmd">Cmd.</param>
        /// <RETURNS>Empty string.</RETURNS>
        public override string OpenInit(ICmd cmd)
        {
            base.OpenInit(cmd);
            return "";
        }

        /// <summary>Gets the camera index.</summary>
        /// <param name="cam">Camera to find.</param>
        /// <returns>Index in cameras array.</returns>
        public int GetCameraIndex(ICamera cam)
        {
            // Compares references, so only the same instance matches. Returns -1 when absent.
            for (int i = 0; i < Cameras.Count; i++)
            {
                if (cam == Cameras[i]) return i;
            }
            return -1;
        }

        /// <summary>Gets the channel identifier.</summary>
        /// <param name="chn">The channel.</param>
        /// <returns></returns>
        public override int GetChannelId(IChannel chn)
        {
            //get to know the channel's (camera's) number via: get camera object,
            //finding object on the list, finding its index on list
            var camera = chn as ICamera;
            // IndexOf uses Equals rather than reference comparison. A channel that is not an
            // ICamera gives -1.
            if (camera != null) return Cameras.IndexOf(camera);
            else return -1;
        }

    }
}
