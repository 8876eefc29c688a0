/*
 * Shows a check-in window at random moments and reports the user's response to the server.
 * SleeperRunning wires the buttons and starts a one-second timer that counts up to a random delay
 * taken from the logged user's TimeDown and TimeUp minutes. When that delay runs out, the window
 * appears at a random spot with a random target number, and a countdown of TimeSleeper seconds
 * begins. If the countdown reaches zero, the window switches to the sleeping panel and counts
 * elapsed time. A click either re-arms the cycle or reports a wrong key, and each outcome is sent
 * as a SleeperPacket.
 */
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Logs.Enum;
using Translation;
using Utilities.Communication;

namespace Calsavex.NIS.Client.Sleeper
{
    /// <summary>
    /// Interaction logic for SleeperForm.xaml
    /// </summary>
    public partial class SleeperForm : NotClosingWindow
    {
        /// <summary>
        /// Only one timer is held at a time; Timers replaces it, so each caller stops the running
        /// one before starting the next phase.
        /// </summary>
        private DispatcherTimer Timer;
        /// <summary>
        /// One counter serves three phases: seconds waited before showing, seconds left to answer,
        /// and seconds spent in the sleeping state.
        /// </summary>
        private int timeToReactUser;
        private int timeToShowWindow;
        private string backgroundColor;

        private LoggedUser CurrentLoggedUser
        {
            get { return LoggedUser.Instance; }
        }

        public SleeperForm()
        {
            InitializeComponent();
        }

        internal void SleeperRunning()
        {
            Button1.Click += Button_Click;
            Button2.Click += Button_Click;
            Button3.Click += Button_Click;
            ButtonClose.Click += Button_Click;
            CountTimeToShowForm();
        }

        private void CountTimeToShowForm()
        {
            timeToReactUser = 0;
            // Minutes become seconds, one per tick. For example, TimeDown 5 and TimeUp 10 give a
            // delay between 300 and 600 seconds inclusive.
            timeToShowWindow = Randomize(CurrentLoggedUser.TimeDown * 60, CurrentLoggedUser.TimeUp * 60);
            Timers(InTheBackgroung, 0, 0, 1);
        }

        private void InTheBackgroung(object sender, EventArgs e)
        {
            timeToReactUser++;
            if (timeToReactUser >= timeToShowWindow)
            {
                Timer.Stop();
                TurnOnSleeperForm();
            }
        }

        private void TurnOnSleeperForm()
        {
            ChangeVisiblePanel();
            // The counter is reused as the answer countdown, which SecondTimeChanged decrements.
            timeToReactUser = CurrentLoggedUser.TimeSleeper;

            TextNumber.Content = Randomize(1, 3).ToString();
            // The button matching the random target gets a black border so the user can see which
            // one to press.
            ButtonBorderBrush(TextNumber.Content);
            SecondTime.Content = timeToReactUser + "s";

            // With no configured colour the window uses white; the string is parsed as a WPF
            // colour such as "#RRGGBB".
            if (CurrentLoggedUser.SleeperBackground == null)
                backgroundColor = "#FFFFFF";
            else
                backgroundColor = CurrentLoggedUser.SleeperBackground;

            var color = (Color)ColorConverter.ConvertFromString(backgroundColor);
            SleeperBackground.Background = new SolidColorBrush(color);
            
            LocationForm();

            Topmost = true;
            Show();

            Timers(SecondTimeChanged, 0, 0, 1);
        }

        private void LocationForm() 
        {
            var bounds = Screens.GetBounds(MainWindows.Instance.FirstScreenNb());
            var left = bounds.Left;
            var top = bounds.Top;
            // Left is drawn so the whole window stays inside the screen width, and Top starts at
            // least 100 pixels below the screen top.
            Left = Randomize(left, left + bounds.Width - Width);
            Top = Randomize(top + 100, top + bounds.Height - Height);
        }

        private void ChangeVisiblePanel(bool firstPanel = true)
        {
            // With the default argument, the answer panel is shown only if it is hidden, so
            // repeated calls do nothing.
            if (firstPanel && NotSleepingPanel.Visibility == Visibility.Hidden)
            {
                NotSleepingPanel.Visibility = Visibility.Visible;
                SleepingPanel.Visibility = Visibility.Hidden;
            }
            else if (!firstPanel)
            {
                NotSleepingPanel.Visibility = Visibility.Hidden;
                SleepingPanel.Visibility = Visibility.Visible;
            }
        }

        private void Button_Click(object sender, EventArgs e)
        {
            Button currentButton = sender as Button;
            // A click counts as an answer when it hits the target number, or when the button's
            // text is longer than the target's, which sends it down the "slept" path. Any other
            // button is logged as a wrong key and the window stays open.
            if (currentButton.Content.Equals(TextNumber.Content) || currentButton.Content.ToString().Length > TextNumber.Content.ToString().Length)
            {
                Hide();
                if (currentButton.Content.Equals(TextNumber.Content))
                    SleeperAction(LogType.SleeperNotSlept, Texts.UserNotSlept);
                else
                    SleeperAction(LogType.SleeperSlept, Texts.UserSlept + " (" + SleepTime.Content + ")");
                // This stops whichever timer is running, the countdown or the sleeping counter,
                // before a new waiting period starts.
                Timer.Stop();
                CountTimeToShowForm();
            }
            else
                SleeperAction(LogType.SleeperWrongKey, Texts.UserWrongKey);
        }

        private void SecondTimeChanged(object sender, EventArgs e)
        {
            timeToReactUser--;
            SecondTime.Content = timeToReactUser + "s";
            // Once the countdown ends, the window stays visible and switches to the sleeping
            // panel, counting up from the current counter value.
            if (timeToReactUser <= 0)
            {
                Timer.Stop();
                SleepTime.Content = "0s";
                ChangeVisiblePanel(false);
                Timers(SleepingTime, 0, 0, 1);
                SleeperAction(LogType.SleeperNotConfirmed, Texts.IdleTimeoutExceeded);              
            }
        }

        private void SleepingTime(object sender, EventArgs e)
        {
            timeToReactUser++;
            // Below a minute the time is shown as "45s", and below an hour as "2m 5s". For
            // example, 3725 seconds becomes "1h 2m 5s".
            if(timeToReactUser < 60)
                SleepTime.Content = timeToReactUser + "s"; 
            else if (timeToReactUser < 3600)
                SleepTime.Content = ((timeToReactUser / 60) + "m " + timeToReactUser % 60) + "s";
            else
                SleepTime.Content = ((timeToReactUser / 3600) + "h " + (timeToReactUser / 60) % 60 + "m " + timeToReactUser % 60 + "s");
        }

        private void Timers(Action<object, EventArgs> method, int h, int m, int s)
        {
            Timer = new DispatcherTimer();
            // The interval is fixed by hours, minutes and seconds; every caller here uses one
            // second.
            Timer.Tick += new EventHandler(method);
            Timer.Interval = new TimeSpan(h, m, s);
            Timer.Start();
        }

        internal void OnClosed()
        {
            Timer.Stop();
            DoClose();
        }

        private int Randomize(double min, double max)
        {
            var rand = new Random((int)DateTime.Now.Ticks);
            // The upper bound is raised by one because Random.Next excludes its maximum, which
            // makes max reachable. Both bounds are truncated to int.
            return rand.Next((int)min, ((int)max + 1));
        }

        private void ButtonBorderBrush(object ButtonContent)
        {
            // All three buttons are reset before one is highlighted, so the previous target's
            // border does not carry over.
            Button1.BorderBrush = Brushes.Silver;
            Button2.BorderBrush = Brushes.Silver;
            Button3.BorderBrush = Brushes.Silver;
            switch (ButtonContent.ToString())
            {
                case "1":
                    Button1.BorderBrush = Brushes.Black;
                    break;
                case "2":
                    Button2.BorderBrush = Brushes.Black;
                    break;
                case "3":
                    Button3.BorderBrush = Brushes.Black;
                    break;
            }
        }

        private void SleeperAction(LogType log, string description)
        {
            ClientSide.Instance.Send(MessageType.Sleeper, new SleeperPacket(log, description));
        }
    }
}
