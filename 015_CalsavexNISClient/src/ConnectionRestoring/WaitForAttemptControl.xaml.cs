/*
 * Counts SecondsToNextTry down from 5 once per second and raises TimeElapsed when the count runs
 * out. Cancel stops the ticks, raises Canceled and logs out with Logout(true). Timer callbacks run
 * on a thread-pool thread and are posted to the SynchronizationContext captured in the
 * constructor, so the dependency property bound through DataContext changes only on that context.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Threading;
using System.Windows;

namespace Calsavex.NIS.Client.ConnectionRestoring
{
    /// <summary>
    /// Interaction logic for WaitForAttemptControl.xaml
    /// </summary>
    public partial class WaitForAttemptControl : CfgControl
    {
        Timer timer;
        SynchronizationContext currentContext;

        internal event EventHandler TimeElapsed;
        internal event EventHandler Canceled;


        public static readonly DependencyProperty SecondsToNextTryProperty = DependencyProperty.Register(
            "SecondsToNextTry",
            typeof(int),
           typeof(WaitForAttemptControl),
            new PropertyMetadata(5));

        internal WaitForAttemptControl()
        {
            InitializeComponent();

            DataContext = this;
            // Ticks are posted to this context, so the constructor is expected to run on the UI
            // thread.
            currentContext = SynchronizationContext.Current;
        }

        internal void RestartTimer()
        {
            SecondsToNextTry = 5;
            timer = new Timer(OnTimerTick, null, TimeSpan.FromSeconds(1.0), TimeSpan.FromSeconds(1.0));
        }

        private void OnTimerTick(object state)
        {
            currentContext.Post(DecreaseSeconds, null);
        }

        private void DecreaseSeconds(object state)
        {
            // Trace: ticks take 5 to 4, 3, 2 and 1. On the fifth tick the value is 1, so the timer
            // is disposed, TimeElapsed is raised and the count then drops to 0, about five seconds
            // after RestartTimer.
            if (SecondsToNextTry == 1)
            {
                timer.Dispose();
                RaiseEvent(TimeElapsed);
            }
            SecondsToNextTry--;
        }

        public override Size WindowSize => new Size(700, 430);

        public override EnumButtons WindowButtons => EnumButtons.Cancel;

        internal override void OnCancel()
        {
            timer.Change(-1, -1); // wyłączyć tick-i timer-a
            RaiseEvent(Canceled);
            Visualization.Instance.Logout(true);
        }

        private void RaiseEvent(EventHandler eventToRise)
        {
            eventToRise?.Invoke(this, EventArgs.Empty);
        }

        public int SecondsToNextTry
        {
            get { return (int)GetValue(SecondsToNextTryProperty); }
            set { SetValue(SecondsToNextTryProperty, value); }
        }
    }
}
