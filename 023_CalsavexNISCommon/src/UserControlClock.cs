/*
 * Shows the current time and date by binding to a TimeModel that a 200 ms timer refreshes. The
 * timer fires on a thread-pool thread, so each update is queued to the control's dispatcher;
 * StopTimer disables the timer.
 */
using System;
using System.Globalization;
using System.Timers;
using System.Windows.Threading;

namespace Calsavex.NIS.Common
{
    public partial class UserControlClock : System.Windows.Controls.UserControl
    {
        private Timer aTimer;
        private TimeModel timeModel;
        private short dateRefreshCounter;

        public UserControlClock()
        {
            this.InitializeComponent();
            this.timeModel = new TimeModel();
            this.DataContext = this.timeModel;
            this.timeModel.DisplayTime = DateTime.Now.ToLongTimeString();
            // The date uses a fixed dd/MM/yyyy pattern with the invariant culture, while the time
            // follows the current culture's long time format.
            this.timeModel.DisplayDate = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            this.aTimer = new Timer();
            this.aTimer.Interval = 200;
            this.aTimer.Elapsed += new ElapsedEventHandler(this.aTimer_Elapsed);
            this.aTimer.Enabled = true;
        }

        private void aTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.timeModel.DisplayTime = DateTime.Now.ToLongTimeString();
                // The first tick updates the date because the counter starts at 0. After the reset
                // and increment, the next update comes at count 500, so the date refreshes about
                // every 100 seconds and the short counter never exceeds 500.
                if (this.dateRefreshCounter % 500 == 0)
                {
                    this.timeModel.DisplayDate = DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
                    this.dateRefreshCounter = 0;
                }
                this.dateRefreshCounter++;
            }), DispatcherPriority.Normal);
        }

        internal void StopTimer()
        {
            this.aTimer.Enabled = false;
        }
    }
}
