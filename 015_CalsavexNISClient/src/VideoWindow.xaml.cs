/*
 * Shows the video of one camera stream, opened either from a Stream or from a saved StreamShot,
 * and lets the user name and confirm it. Both constructors look up the stream's parent object.
 * OnStreamParentChanged then makes sure a matching IDradeRa device is registered with
 * DeviceManager and in sync, and the camera is requested by parent Id and stream Path. If the
 * camera isn't available yet, ForceSetCamera polls every two seconds, re-adding the device when
 * missing, until the camera appears. setParametersForStreamShot copies the current fisheye zoom
 * and angles back into a StreamShot.
 */
using System;
using System.Timers;
using Quasaren.Devices;
using Quasaren.Common.Interfaces.Devices;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.Video.Devices;
using Calsavex.Video.MediaFoundation;

using Timer = System.Timers.Timer;

namespace Calsavex.NIS.Client
{
    public partial class VideoWindow : ToolWindowBase
    {
        /// <summary>
        /// ForceSetCamera creates a timer only while this is null, and CancelSetCamera sets it back
        /// to null.
        /// </summary>
        [NonSerialized]
        Timer timerSetCamera;

        private Stream Camera { get; set; }
        private AppObject parent { get; set; }

        public VideoWindow()
        {
            InitializeComponent();
            Title = Translation.dictionary.Instance["View"];
            cancelBtn.Content = Translation.dictionary.Instance["cancel"];
            okBtn.Content = Translation.dictionary.Instance["OK"];
            txtUserEntry2.Watermark = Translation.dictionary.Instance["Insert name..."];
        }

        public VideoWindow(Stream s)
            : this()
        {
            // The parent must be set before OnStreamParentChanged, which reads it, and before the
            // camera lookup that uses parent.Id.
            parent = MessagesSender.Instance.GetAppObject(s.ParentId);
            OnStreamParentChanged();
            // Kept in a property because the timer callback reads Camera.Path on each retry.
            Camera = s;
            var camera = DeviceManager.Instance.GetCamera(parent.Id, Camera.Path);
            
            if (camera == null)
            {
                // When the camera isn't registered yet, polling starts in the background and the
                // constructor returns without attaching one.
                ForceSetCamera();
                return;
            }
            mainVideo.SetCamera(camera);
        }

        public VideoWindow(StreamShot ss)
            : this()
        {
            // The shot's name pre-fills the name box that OK checks.
            txtUserEntry2.Text = ss.Name;
            
            var streamObject = MessagesSender.Instance.GetAppObject(ss.parentStreamID);
            // If the stream object can't be found, parent, Camera and the fisheye position are all
            // left unset.
            if (streamObject != null)
            {
                parent = MessagesSender.Instance.GetAppObject((streamObject as Stream).ParentId);
                OnStreamParentChanged();
                Camera = streamObject as Stream;
                var camera = DeviceManager.Instance.GetCamera(parent.Id, Camera.Path);
            
                // The saved rotation, tilt and zoom are applied to the fisheye view before any
                // camera is attached, whether or not the lookup finds one.
                mainVideo.GetFisheyeView().FisheyeMoveAbsolute(ss.RotationAngle, ss.TiltAngle, ss.Zoom);
            
                if (camera == null)
                {
                    ForceSetCamera();
                    return;
                }
                mainVideo.SetCamera(camera);
            }
        }

        public void setParametersForStreamShot(StreamShot ss)
        {
            // Reads the same fisheye position that the StreamShot constructor restores, so a
            // caller can store the current view in a shot.
            var fisheyeView = mainVideo.GetFisheyeView();
            ss.Zoom = fisheyeView.FisheyePosition.Zoom;
            ss.RotationAngle = fisheyeView.FisheyePosition.RotationAngle;
            ss.TiltAngle = fisheyeView.FisheyePosition.TiltAngle;
        }

        private void okBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only an empty string is rejected; the message leaves the dialog open so the user can
            // type a name.
            if (txtUserEntry2.Text == string.Empty)
            {
                MessageWindow.Show(Translation.dictionary.Instance["The name is required"]);
            }
            else
            {
                DialogResult = true;
            }
        }

        private void cancelBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ForceSetCamera()
        {
            if (timerSetCamera == null)
            {
                // Interval is 2000 ms; with AutoReset true the callback keeps firing until
                // CancelSetCamera stops it, and a System.Timers.Timer raises Elapsed on a
                // thread-pool thread.
                timerSetCamera = new Timer(2000);
                timerSetCamera.Elapsed += (a, b) =>
                    {
                        // Retries act only when the parent is a QUASAREN.
                        var quasaren = parent as QUASAREN;
                        // The device is added again when DeviceManager has no IDradeRa under the
                        // parent Id. It uses the direct IP and ports, or with EnableProxy the
                        // server IP and proxy ports, with the same arguments as
                        // OnStreamParentChanged.
                        if (quasaren != null && DeviceManager.Instance.GetDevice(quasaren.Id) as IDradeRa == null)
                        {
                            if (quasaren.EnableProxy == false)
                                DeviceManager.Instance.AddDradeRa(quasaren.IP, quasaren.Login, quasaren.DecryptedPassword, quasaren.Port,
                                    quasaren.PortRtsp, quasaren.PortPlay, 560, quasaren.Id, false);
                            else
                                DeviceManager.Instance.AddDradeRa(ClientSide.Instance.ServerIP.ToString(), quasaren.Login,
                                    quasaren.DecryptedPassword, quasaren.QUASARENProxy, quasaren.RtspProxy,
                                    quasaren.PlayProxy, 560, quasaren.Id, false);
                        }
                        if (quasaren != null)
                        {
                            var camera = DeviceManager.Instance.GetCamera(quasaren.Id, Camera.Path);
                            if (camera != null)
                            {
                                // Once the camera exists it is handed over through
                                // SetMediaElemDispatcher and the timer is stopped, so polling ends
                                // after the first success.
                                mainVideo.SetMediaElemDispatcher(camera);
                                CancelSetCamera();
                            }
                        }
                    };
                timerSetCamera.AutoReset = true;
                timerSetCamera.Start();
            }
        }

        private void CancelSetCamera()
        {
            if (timerSetCamera != null)
            {
                timerSetCamera.Stop();
            }
            // Reset to null so a later ForceSetCamera call can start a new timer.
            timerSetCamera = null;
        }

        /// <summary>
        /// Only acts when parent is an QUASAREN. A missing device is added; an existing one gets ports
        /// and credentials synced.
        /// </summary>
        private void OnStreamParentChanged()
        {
            if (parent is QUASAREN)
            {
                var quasaren = (QUASAREN)parent;
                // A registered device that isn't an IDradeRa gives null here and is handled like a
                // missing one.
                var device = DeviceManager.Instance.GetDevice(quasaren.Id) as IDradeRa;
                if (device == null)
                {
                    if (quasaren.EnableProxy == false)
                        DeviceManager.Instance.AddDradeRa(quasaren.IP, quasaren.Login, quasaren.DecryptedPassword, quasaren.Port, quasaren.PortRtsp, quasaren.PortPlay, 560, quasaren.Id, false);
                    else
                        DeviceManager.Instance.AddDradeRa(ClientSide.Instance.ServerIP.ToString(), quasaren.Login,
                            quasaren.DecryptedPassword, quasaren.QUASARENProxy, quasaren.RtspProxy,
                            quasaren.PlayProxy, 560, quasaren.Id, false);
                }
                else
                {
                    // A reconnect happens only when the RTSP port, QUASAREN port, login or password
                    // changed.
                    if (quasaren.EnableProxy == false)
                    {
                        // Each mismatch is copied onto the device and flags a reconnect. For
                        // example, if only the login differs, the login is updated, needReconnect
                        // becomes true and one AsyncReconnect runs.
                        bool needReconnect = false;
                        if (device.RtspPort != quasaren.PortRtsp)
                        {
                            device.RtspPort = quasaren.PortRtsp;
                            needReconnect = true;
                        }
                        if (device.QuasarenPort != quasaren.Port)
                        {
                            device.QuasarenPort = quasaren.Port;
                            needReconnect = true;
                        }
                        if (device.Login != quasaren.Login)
                        {
                            device.Login = quasaren.Login;
                            needReconnect = true;
                        }
                        if (device.Password != quasaren.DecryptedPassword)
                        {
                            device.Password = quasaren.DecryptedPassword;
                            needReconnect = true;
                        }
                        // The playback port is always synced but never triggers a reconnect by
                        // itself.
                        device.QuasarenPlaybackPort = quasaren.PortPlay;
                        if (needReconnect)
                            DeviceIP.AsyncReconnect(device);
                    }
                    else //Proxy
                    {
                        // In proxy mode the device uses the proxy ports, cast to int, instead of
                        // the QUASAREN ports.
                        bool needReconnect = false;
                        if (device.RtspPort != quasaren.RtspProxy)
                        {
                            device.RtspPort = quasaren.RtspProxy;
                            needReconnect = true;
                        }
                        if (device.QuasarenPort != quasaren.QUASARENProxy)
                        {
                            device.QuasarenPort = quasaren.QUASARENProxy;
                            needReconnect = true;
                        }
                        if (device.Login != quasaren.Login)
                        {
                            device.Login = quasaren.Login;
                            needReconnect = true;
                        }
                        if (device.Password != quasaren.DecryptedPassword)
                        {
                            device.Password = quasaren.DecryptedPassword;
                            needReconnect = true;
                        }
                        // The proxy playback port is likewise copied without forcing a reconnect.
                        device.QuasarenPlaybackPort = quasaren.PlayProxy;
                        if (needReconnect)
                            DeviceIP.AsyncReconnect(device);
                    }
                }
            }
        }
    }
}
