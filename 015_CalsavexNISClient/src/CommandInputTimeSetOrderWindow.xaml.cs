/*
 * Collects a date and time, or a choice to take the time from the server, and copies them into a
 * TimeSetOrder. The constructor seeds the picker with the local current time. Handle shows the
 * dialog modally and copies the values only when the dialog ends with OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Locale = Translation.dictionary;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Interaction logic for CommandInputTimeSetOrderWindow.xaml
	/// </summary>
	public partial class CommandInputTimeSetOrderWindow : CommandWindow
	{
		#region Private fields

		private NIS.Common.TimeSetOrder timeOrder;
		#endregion

		#region Constructors

		public CommandInputTimeSetOrderWindow(NIS.Common.TimeSetOrder order)
		{
			InitializeComponent();

			timeOrder = order;
			timeControl.Value = DateTime.Now;
		}

		#endregion

		#region Internal methods

		internal override bool Handle()
		{
			if (ShowDialog() == true)
			{
				// IsChecked is nullable, and .Value would throw if the checkbox were left in the
				// indeterminate state.
				timeOrder.TimeFromServer = cbTimeFromServer.IsChecked.Value;
				// The picked date and time fields are copied even when TimeFromServer is set.
				timeOrder.Hours = timeControl.Value.Hour;
				timeOrder.Minute = timeControl.Value.Minute;
				timeOrder.Seconds = timeControl.Value.Second;
				timeOrder.Month = timeControl.Value.Month;
				timeOrder.Year = timeControl.Value.Year;
				timeOrder.Day = timeControl.Value.Day;
			}
			else return false;

			return true;
		}

		#endregion

		#region Event handlers

		void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}


        #endregion

        private void cbTimeFromServer_Checked(object sender, RoutedEventArgs e)
        {
            // Closes the picker's popup once server time is chosen.
            timeControl.HidePopup();
        }
    }
}
