// Plain stand-in for the video display control of the client's player library (NMediaElement:
// Media Foundation renderer), which is not to be had. It draws no video: it holds the camera the
// project's code gives it, shows the renderer's on-screen text, passes PTZ moves to the camera and
// offers the live/playback switch that the real control has.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Calsavex.Video.DirectShow.Controls;
using Quasaren.Common.Base.Fisheye;
using Quasaren.Common.Enums.PTZ;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.PTZ;
using QUASARENCommon.PTZ;

namespace Calsavex.Video.MediaFoundation
{
    /// <summary>
    /// A display: the stream choice over the media element.
    /// </summary>
    public class VideoControl : UserControl, INotifyPropertyChanged
    {
        private bool isActive;

        public VideoControl()
        {
            StreamsSelectionCombobox = new ComboBox { Height = 24, SelectedValuePath = "Id", DisplayMemberPath = "Name" };
            MediaElement = new NMediaElement();
            var panel = new DockPanel();
            DockPanel.SetDock(StreamsSelectionCombobox, Dock.Top);
            panel.Children.Add(StreamsSelectionCombobox);
            panel.Children.Add(MediaElement);
            Content = panel;
            PreviewMouseDown += (sender, e) => IsActive = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ComboBox StreamsSelectionCombobox { get; private set; }

        public NMediaElement MediaElement { get; private set; }

        /// <summary>
        /// The display last clicked.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                isActive = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsActive"));
            }
        }

        public void SetCamera(ICamera camera)
        {
            MediaElement.Camera = camera;
        }

        /// <summary>
        /// Sets the camera from any thread.
        /// </summary>
        public void SetMediaElemDispatcher(ICamera camera)
        {
            MediaElement.Dispatcher.BeginInvoke(new Action(() => SetCamera(camera)));
        }

        public FisheyeView GetFisheyeView()
        {
            return MediaElement.FishView;
        }
    }

    public class VideoFullScreenChangeEventArgs : EventArgs
    {
        public VideoFullScreenChangeEventArgs(bool fullScreen)
        {
            FullScreen = fullScreen;
        }

        public bool FullScreen { get; private set; }
    }

    /// <summary>
    /// The view into a fisheye picture.
    /// </summary>
    public class FisheyeView
    {
        public FisheyeView()
        {
            FisheyePosition = new FisheyePosition();
        }

        public FisheyePosition FisheyePosition { get; set; }

        public void FisheyeMoveAbsolute(double rotationAngle, double tiltAngle, double zoom)
        {
            FisheyePosition = new FisheyePosition { RotationAngle = rotationAngle, TiltAngle = tiltAngle, Zoom = zoom };
        }
    }

    /// <summary>
    /// The media element of a display: the renderer surface with the live and playback buttons.
    /// </summary>
    public class NMediaElement : UserControl, IPTZ
    {
        private readonly StackPanel icons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        private ICamera camera;
        private bool allowOnDisplayPTZ;
        private bool fullScreen;

        public NMediaElement()
        {
            Video = new QuasarenVideo();
            FishView = new FisheyeView();
            var live = new Button { Content = "Live", Margin = new Thickness(2) };
            live.Click += (sender, e) => LiveSwitch?.Invoke(this, EventArgs.Empty);
            var playback = new Button { Content = "Playback", Margin = new Thickness(2) };
            playback.Click += (sender, e) => PlaybackSwitch?.Invoke(this, EventArgs.Empty);
            icons.Children.Add(live);
            icons.Children.Add(playback);
            var panel = new DockPanel();
            DockPanel.SetDock(icons, Dock.Bottom);
            panel.Children.Add(icons);
            panel.Children.Add(Video);
            Content = panel;
        }

        public event EventHandler LiveSwitch;
        public event EventHandler PlaybackSwitch;
        public event EventHandler PtzValueChanged;
        public event EventHandler<VideoFullScreenChangeEventArgs> OnChangeFullScreen;

        public QuasarenVideo Video { get; private set; }

        public FisheyeView FishView { get; private set; }

        public bool IsScreenShot { get; set; }

        /// <summary>
        /// Whether the on-screen text shows the camera's full path.
        /// </summary>
        public bool FullPath { get; set; }

        /// <summary>
        /// Told to the owner, which shows the display over the whole screen or back in place.
        /// </summary>
        public bool FullScreen
        {
            get { return fullScreen; }
            set
            {
                if (fullScreen != value)
                {
                    fullScreen = value;
                    OnChangeFullScreen?.Invoke(this, new VideoFullScreenChangeEventArgs(value));
                }
            }
        }

        public bool IsVolumeAllowed { get; private set; }

        public bool IsMicrophoneAllowed { get; private set; }

        public bool IsAudioEnabled { get; private set; }

        public ICamera Camera
        {
            get { return camera; }
            set
            {
                camera = value;
                IsAudioEnabled = IsVolumeAllowed && value != null;
                PtzValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool AllowOnDisplayPTZ
        {
            get { return allowOnDisplayPTZ; }
            set
            {
                allowOnDisplayPTZ = value;
                PtzValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// PTZ works when the user may steer from the display and the camera has PTZ enabled.
        /// </summary>
        public bool AmIInPTZ
        {
            get { return AllowOnDisplayPTZ && camera is ICameraPTZ ptz && ptz.EnabledPtz; }
        }

        public bool IsFisheyeVisible
        {
            get { return camera is ICameraPTZ ptz && ptz.IsFisheye; }
        }

        public void SetIconsVisibility(bool hideIcons)
        {
            icons.Visibility = hideIcons ? Visibility.Collapsed : Visibility.Visible;
        }

        public void setRestrictionToAudioControl(bool isVolumeAllowed, bool isMicrophoneAllowed)
        {
            IsVolumeAllowed = isVolumeAllowed;
            IsMicrophoneAllowed = isMicrophoneAllowed;
        }

        public void DisableAudio()
        {
            IsAudioEnabled = false;
        }

        public void SetFisheyePosition(FisheyePosition position)
        {
            FishView.FisheyePosition = position;
        }

        public void setFishEyeParametrs(double rotationAngle, double tiltAngle, double zoom)
        {
            FishView.FisheyeMoveAbsolute(rotationAngle, tiltAngle, zoom);
        }

        public void PTZBasicCommand(PTZcameraFunction Order, int Speed)
        {
            if (AmIInPTZ)
            {
                ((ICameraPTZ)camera).PTZFunction(Order, Speed);
            }
        }

        public void SetPTZ(double X, double Y, double Z)
        {
            if (AmIInPTZ)
            {
                ((ICameraPTZ)camera).PTZSpeed((int)X, (int)Y, (int)Z, 0, false);
            }
        }

        public void StopPTZ()
        {
            if (AmIInPTZ)
            {
                ((ICameraPTZ)camera).PTZStop();
            }
        }
    }
}
