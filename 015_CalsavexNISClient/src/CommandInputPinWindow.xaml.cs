/*
 * Shows a dialog that asks for a numeric code, a time period, or both, before a PIN-protected
 * order is carried out, and writes what was entered back into that order. The order-taking
 * constructors chain to the parameterless one, which sets localized labels and hooks the input
 * filters on the code box. They then store the order and hide any section the order does not need.
 * Handle opens the dialog only when at least one section is visible. On cancel it returns false;
 * on OK it fills the order's fields from the controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NisCommon = Calsavex.NIS.Common;
using Locale = Translation.dictionary;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Interaction logic for CommandInputPinWindow.xaml
	/// </summary>
	public partial class CommandInputPinWindow : CommandWindow
	{
		/// <summary>
		/// Set only by the order-taking constructor; while it is false, Handle never casts the
		/// order to the time-period type.
		/// </summary>
		bool userCanSetTimePeriod = false;
		private NisCommon.PinRequiredOrder pinOrder;

		public CommandInputPinWindow()
		{
			InitializeComponent();
			
			this.buttonOK.Content = Locale.Instance["Ok"];
			this.buttonCancel.Content = Locale.Instance["Cancel"];
			this.passwordControl.textBlock_Title.Content = Locale.Instance["Code with prefix"];
			this.passwordControl.textBox_Value.PreviewTextInput += textBox_Value_PreviewTextInput;
			this.passwordControl.textBox_Value.PreviewKeyDown += textBox_Value_PreviewKeyDown;
			
			this.passwordControl.textBox_Value.Focus();
		}

		/// <summary>
		/// The chained constructor runs first, so Init has already hidden sections before the time
		/// control is seeded with the order's current hours, minutes and seconds.
		/// </summary>
		public CommandInputPinWindow(NisCommon.PinRequiredWitTimePeriodOrder order)
			: this(order as NisCommon.PinRequiredOrder, order.UserCanSetTimePeriod)
		{
			timeControl.Hours = order.Hours;
			timeControl.Minute = order.Minutes;
			timeControl.Seconds = order.Seconds;
		}

		public CommandInputPinWindow(NisCommon.PinRequiredOrder order, bool useTimePeriod)
			: this()
		{
			pinOrder = order;
			userCanSetTimePeriod = useTimePeriod;
			Init(order.CodeWithPrefixIsRequired);
		}

		private void Init(bool userCanSetPinCode)
		{
			// The separator is hidden when either section is hidden, so it shows only when both
			// the time and code sections are visible.
			if (!userCanSetTimePeriod) 
			{
				this.timeControl.Visibility = System.Windows.Visibility.Collapsed;
				this.separator.Visibility = System.Windows.Visibility.Collapsed;
			}
			if (!userCanSetPinCode) 
			{
				this.passwordControl.Visibility = System.Windows.Visibility.Collapsed;
				this.separator.Visibility = System.Windows.Visibility.Collapsed;
			}
		}

		internal override bool Handle()
		{
			// With neither section needed, no dialog appears and the method returns true, leaving
			// the order unchanged.
			if (userCanSetTimePeriod || pinOrder.CodeWithPrefixIsRequired) 
			{
				if (ShowDialog() == true) 
				{
					if (pinOrder.CodeWithPrefixIsRequired) 
					{
						pinOrder.CodeWithPrefix = passwordControl.textBox_Value.Password;
					}
					if (userCanSetTimePeriod) 
					{
						// Relies on the order being a PinRequiredWitTimePeriodOrder whenever
						// userCanSetTimePeriod is true, as it is when built through the
						// time-period constructor.
						var to = pinOrder as NisCommon.PinRequiredWitTimePeriodOrder;
						to.Hours = timeControl.Hours;
						to.Minutes = timeControl.Minute;
						to.Seconds = timeControl.Seconds;
					}
				} 
				else
				{ return false; }
			}
			return true;
		}

		void textBox_Value_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Spaces are stopped at key level, alongside the digit-only filter on text input.
			if (e.Key == Key.Space)
				e.Handled = true;
		}

		void textBox_Value_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			e.Handled = !IsTextAllowed(e.Text);
		}

		private bool IsTextAllowed(string text)
		{
			// Every character must be a digit, so "42" is accepted and "4a" is rejected; an empty
			// string passes, because TrueForAll on an empty array is true.
			return Array.TrueForAll(text.ToCharArray(), c => char.IsDigit(c));
		}

		private void buttonOK_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}

		private void passwordControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Pressing Enter in the code box confirms the dialog just as the OK button does.
				buttonOK_Click(this, null);
			}
		}

		private void buttonCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
		}
	}
}
