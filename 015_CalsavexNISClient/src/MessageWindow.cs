using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Interaction logic for MessageWindow.xaml
	/// </summary>
	public partial class MessageWindow : ToolWindowBase
	{
		/// <summary>
		/// Stays None unless a button or the close timer sets it, so closing the window another way
		/// returns None.
		/// </summary>
		private MessageBoxResult result = MessageBoxResult.None;

		/// <summary>
		/// Per instance, so each message window holds its own timer reference, and the constructor
		/// resets it to null.
		/// </summary>
		private System.Windows.Forms.Timer timerToClose;

		public MessageWindow()
		{
			InitializeComponent();
			timerToClose = null;
			buttonOK.Content = Translation.dictionary.Instance["OK"];
			buttonYes.Content = Translation.dictionary.Instance["Yes"];
			buttonNo.Content = Translation.dictionary.Instance["No"];
			buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
		}

		/// <summary>
		/// Displays a message box.
		/// </summary>
		/// <param name="text">Message box text</param>
		/// <param name="mbb">Message box buttons</param>
		/// <param name="seconds">After this time window close himself (0 disable states)</param>
		/// <returns>Message box result</returns>
		public static MessageBoxResult Show(string text, MessageBoxButton mbb, int seconds = 0)
		{
			return Show(text, string.Empty, mbb, MessageBoxIcon.None, seconds);
		}

		/// <summary>
		/// Displays a message box.
		/// </summary>
		/// <param name="text">Message box text</param>
		/// <param name="title">Title of message box</param>
		/// <param name="mbb">Message box buttons</param>
		/// <param name="seconds">After this time window close himself (0 disable states)</param>
		/// <returns>Message box result</returns>
		public static MessageBoxResult Show(string text, string title, MessageBoxButton mbb, int seconds = 0)
		{
			return Show(text, title, mbb, MessageBoxIcon.None, seconds);
		}

		/// <summary>
		/// Displays a message box with the icon for a System.Windows message box image.
		/// </summary>
		public static MessageBoxResult Show(string text, MessageBoxButton mbb, MessageBoxImage mbi, int seconds = 0)
		{
			return Show(text, string.Empty, mbb, ToIcon(mbi), seconds);
		}

		/// <summary>
		/// Displays a message box with a title and the icon for a System.Windows message box image.
		/// </summary>
		public static MessageBoxResult Show(string text, string title, MessageBoxButton mbb, MessageBoxImage mbi, int seconds = 0)
		{
			return Show(text, title, mbb, ToIcon(mbi), seconds);
		}

		/// <summary>
		/// The window has icons for information, warning and error only; a question gets none.
		/// </summary>
		private static MessageBoxIcon ToIcon(MessageBoxImage mbi)
		{
			switch (mbi)
			{
				case MessageBoxImage.Information:
					return MessageBoxIcon.Information;
				case MessageBoxImage.Warning:
					return MessageBoxIcon.Warning;
				case MessageBoxImage.Error:
					return MessageBoxIcon.Error;
				default:
					return MessageBoxIcon.None;
			}
		}

		/// <summary>
		/// Initialize closing himself window
		/// </summary>
		/// <param name="time">Time in seconds after then window close</param>
		private void InitTimer(int time)
		{
			// Auto-close applies only when the OK button is shown and no timer is already held.
			// Zero or negative seconds disable it.
			if (time > 0 && buttonOK.Visibility == Visibility.Visible && timerToClose == null)
			{
				timerToClose = new System.Windows.Forms.Timer();
				// The interval is in milliseconds, so 5 seconds gives 5000.
				timerToClose.Interval = (time * 1000);
				timerToClose.Tick += new EventHandler(this.TimerToClose_Tick);
				timerToClose.Enabled = true;
			}
		}

		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, so the window can be closed here directly.
		/// Timing out counts as OK.
		/// </summary>
		private void TimerToClose_Tick(Object sender, EventArgs e)
		{
			result = MessageBoxResult.OK;
			this.DoClose();
		}

		/// <summary>
		/// Non-modal OK-only variant that returns at once and gives no result.
		/// </summary>
		public static void Show(string text, string title = "", int seconds = 0)
		{
			var mw = GetMessageWindow(text, title);
			mw.DisplayButtons(Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
			mw.imageIcon.Visibility = Visibility.Collapsed;
			mw.InitTimer(seconds);
			mw.Show();
		}

		/// <summary>
		/// Displays an OK message box with the icon.
		/// </summary>
		public static MessageBoxResult Show(string text, string title, MessageBoxIcon mbi)
		{
			return Show(text, title, MessageBoxButton.OK, mbi);
		}

		private static MessageWindow GetMessageWindow(string text, string title)
		{
			MessageWindow mw = new MessageWindow
			{
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				textblockMessage = { Text = text },
				Title = title
			};
			return mw;
		}

		/// <summary>
		/// Displays a message box.
		/// </summary>
		/// <param name="text">Message box text</param>
		/// <param name="title">Title of message box</param>
		/// <param name="mbb">Message box buttons</param>
		/// <param name="mbi">Message box icon</param>
		/// <param name="seconds">After this time window close himself (0 disable states)</param>
		/// <returns>Message box result</returns>
		public static MessageBoxResult Show(string text, string title, MessageBoxButton mbb, MessageBoxIcon mbi, int seconds = 0)
		{
			var mw = GetMessageWindow(text, title);
			switch (mbb)
			{
				case MessageBoxButton.OK:
					mw.DisplayButtons(Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed, Visibility.Collapsed);
					// Only OK-only boxes can close themselves, so seconds is ignored for the other
					// button sets.
					mw.InitTimer(seconds);
					break;
				case MessageBoxButton.OKCancel:
					mw.DisplayButtons(Visibility.Visible, Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed);
					break;
				case MessageBoxButton.YesNo:
					mw.DisplayButtons(Visibility.Collapsed, Visibility.Collapsed, Visibility.Visible, Visibility.Visible);
					break;
				case MessageBoxButton.YesNoCancel:
					mw.DisplayButtons(Visibility.Collapsed, Visibility.Visible, Visibility.Visible, Visibility.Visible);
					break;
			}

			if (mbi == MessageBoxIcon.None)
			{
				mw.imageIcon.Visibility = Visibility.Collapsed;
			}
			else
			{
				mw.imageIcon.Visibility = Visibility.Visible;
				mw.DisplayImage(mbi);
			}

			mw.ShowDialog();

			// Read after ShowDialog returns, which is after the window has closed.
			return mw.result;
		}

		private void DisplayImage(MessageBoxIcon mbi)
		{
			// The image is looked up by the member name of the icon enum value.
			imageIcon.Source = DorsaTor.CachedBitmapImages.CachedBitmapImages.FromUri("Client", mbi.ToString());
		}

		private void DisplayButtons(Visibility stateOk, Visibility stateCancel, Visibility stateYes, Visibility stateNo)
		{
			buttonOK.Visibility = stateOk;
			buttonNo.Visibility = stateNo;
			buttonYes.Visibility = stateYes;
			buttonCancel.Visibility = stateCancel;
			// Focus goes to OK when it is shown, otherwise to Yes, which every other button set
			// includes.
			if (buttonOK.Visibility == Visibility.Visible)
			{
				buttonOK.Focus();
			}
			else
			{
				buttonYes.Focus();
			}
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			result = MessageBoxResult.Cancel;
			this.DoClose();
		}
		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			result = MessageBoxResult.OK;
			this.DoClose();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Stops the timer so it cannot tick again for a window that is closing.
			if (timerToClose != null)
			{
				timerToClose.Enabled = false;
			}
		}

		private void ToolWindowBase_Loaded(object sender, RoutedEventArgs e)
		{
		}

		private void buttonYes_Click(object sender, RoutedEventArgs e)
		{
			this.result = MessageBoxResult.Yes;
			this.DoClose();
		}

		private void buttonNo_Click(object sender, RoutedEventArgs e)
		{
			this.result = MessageBoxResult.No;
			this.DoClose();
		}
	}
}
