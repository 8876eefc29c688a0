/*
 * Shows a live clock: a 200 ms dispatcher timer rewrites the Date and Time text blocks on the UI
 * thread from the current local time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Calsavex.NIS.Client.QUASAREN2_Controls
{
    /// <summary>
    /// Interaction logic for Calendar.xaml
    /// </summary>
    public partial class Calendar : UserControl
    {
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        public Calendar()
        {
            InitializeComponent();

            dispatcherTimer.Tick += DispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            dispatcherTimer.Start();
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // The invariant culture keeps the slashes literal. Time's H has no leading zero, so
            // 9:05:03 shows as 9:05:03.
            Date.Text = DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            Time.Text = DateTime.Now.ToString("H:mm:ss");
        }
    }
}
