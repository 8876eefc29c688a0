/*
 * Makes a device image blink while its application object is in the program alarm state, by
 * alternating the alarm image with the element's current image. On init and on relevant state
 * packets, the parent shown panel is asked to start or stop animating the element. The panel then
 * calls AnimateElement, which reserves a step on the shared AlarmFrame and posts SetFrame to the
 * image's dispatcher. SetImageSourceAsync replaces that AlarmFrame whenever a new base image is
 * shown, so steps posted before the change are dropped when they reach the UI thread.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{
    using System;
    using System.Windows.Controls;

    using Calsavex.NIS.Common.Comunication;

    [Serializable()]
    public abstract class AlarmableElement : ImageDeviceElement, IAnimatableElement
    {
        /// <summary>
        /// Last image set through SetImageSourceAsync; the blink alternates against it.
        /// </summary>
        [NonSerialized]
        private BitmapImage _currentImage;
        
        /// <summary>
        /// Volatile because AnimateElement reads it without going through the dispatcher, while
        /// SetImageSourceAsync replaces it on the UI thread.
        /// </summary>
        [NonSerialized]
        protected volatile AlarmFrame _alarmFrame;

        public AlarmableElement()
        {
        }

        protected virtual BitmapImage AlarmImage
        {
            get
            {
                return ObtainImage("alarm");
            }
        }

        protected virtual BitmapImage NormalImage
        {
            get
            {
                return ObtainImage("normal");
            }
        }
    
        /// <summary>
        /// Reported false without a connected, licensed application object, so losing the
        /// connection or the license also ends the blink.
        /// </summary>
        protected bool IsInAlarm
        {
            get
            {
                if (appObject == null || !appObject.IsConnected || appObject.IsLicenseExpired)
                {
                    return false;
                }

                return HasActive(State.alarmProgram);
            }
        }

        public virtual void AnimateElement()
        {
            if (!IsInAlarm)
            {
                StopAnimataion();

                return;
            }

            // Read once into a local so the reservation and the posted step refer to the same
            // frame even if the field is replaced meanwhile.
            var frame = _alarmFrame;

            // Produce fails while an earlier step is still queued, so a slow dispatcher holds at
            // most one pending SetFrame for this frame.
            if (frame != null && frame.Produce())
            {
                SetFrame(DispatcherPriority.Background, frame);
            }
        }

        public override void OnNewState(StateChangePacket packet)
        {
            base.OnNewState(packet);

            // Only packets for this element's own object that carry normal, alarmProgram or
            // noLicense re-evaluate the animation; other states leave it as it is.
            if (appObject != null && appObject.Id == packet.AppObId && (packet.NewState == State.normal || packet.NewState == State.alarmProgram || packet.NewState == State.noLicense))
            {
                StartOrStopAnimation();
            }
        }

        public override void Init(VisualElementInitParameters initParameters)
        {
            base.Init(initParameters);

            // Covers an element created while its object is already in alarm, when no state packet
            // would start the animation.
            if (IsInAlarm)
            {
                StartAnimation();
            }
        }

        protected override void SetImageSourceAsync(BitmapImage image)
        {
            if (ImageBackground != null)
            {
                if (ImageBackground.Dispatcher.CheckAccess())
                { 
                    ImageBackground.Source = image;
                    _currentImage = image;
                    // A new frame starts with Restore true and zero counts, so the next step shows
                    // the alarm image, and any step still queued for the old frame fails the
                    // identity check in SetFrame.
                    _alarmFrame = new AlarmFrame();
                }
                else
                {
                    // Called from another thread, the method re-posts itself to the image's
                    // dispatcher and returns without waiting.
                    ImageBackground.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<BitmapImage>(SetImageSourceAsync), image);
                }
            }
        }

        protected void SetFrame(DispatcherPriority priority, AlarmFrame frame)
        {
            if (ImageBackground != null)
            {
                if (ImageBackground.Dispatcher.CheckAccess())
                {
                    // Consume flips Restore. Starting from true, the first step shows AlarmImage,
                    // the second shows the replacement, and so on.
                    if (frame == _alarmFrame && _alarmFrame.Consume())
                    {
                        // When the base image is itself the alarm image, the normal image is used
                        // instead, so the blink still alternates two different pictures.
                        BitmapImage replace = _currentImage == AlarmImage ? NormalImage : _currentImage;

                        ImageBackground.Source = _alarmFrame.Restore ? replace : AlarmImage;
                    }
                }
                else
                {
                    ImageBackground.Dispatcher.BeginInvoke(priority, new Action<DispatcherPriority, AlarmFrame>(SetFrame), priority, frame);
                }
            }
        }

        protected void StartAnimation()
        {
            var shownPanel = ParentShownPanel;

            if (shownPanel != null)
            {
                shownPanel.StartElementAnimation(this);
            }
        }

        protected void StopAnimataion()
        {
            var shownPanel = ParentShownPanel;

            if (shownPanel != null)
            {
                shownPanel.StopElementAnimation(this);
            }
        }

        protected virtual void StartOrStopAnimation()
        {
            if (IsInAlarm)
            {
                StartAnimation();
            }
            else
            {
                StopAnimataion();
            }
        }

        /// <summary>
        /// Counts produced and consumed blink steps so that at most one step is outstanding. For
        /// example, from 0/0 Produce gives 1/0 and a second Produce returns false; Consume then
        /// gives 1/1 and toggles Restore, after which Produce succeeds again.
        /// </summary>
        public class AlarmFrame
        {
            private volatile int _produced;
            private volatile int _consumed;

            private bool _restore;

            public AlarmFrame()
            {
                Restore = true;
            }

            public bool Restore
            {
                get { return _restore; }
                private set { _restore = value; }
            }

            public bool Produce()
            {
                if (_produced > _consumed)
                {
                    return false;
                }

                _produced++;

                return true;
            }

            public bool Consume()
            {
                if (_produced <= _consumed)
                {
                    return false;
                }

                Restore = !Restore;

                _consumed++;

                return true;
            }
        }
    }   
}
