/*
 * Collects a new password twice and shows its strength, inside a control that Show.ControlInWindow
 * places in a window. ShowInput builds the control, hooks both boxes' PasswordChanged events to
 * checkPassword and shows it. After that it returns the first password if DialogResult is OK.
 * checkPassword updates the strength score and the validation state, which OnSave reads to choose
 * between OK and Cancel.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Windows;
using Calsavex.NIS.Common.Password;
using System.Windows.Controls;
using SysWin = System.Windows.Forms;


namespace Calsavex.NIS.Client

{
	/// <summary>
	/// Interaction logic for InputPasswordWindow.xaml
	/// </summary>
	public partial class InputPasswordWindow : CfgControl, IDialogResult
	{
		#region MessageControl properities
		/// <summary>
		/// Control caption
		/// </summary>
		public override string WindowName
		{
			get
			{
				return "";
			}
		}

		/// <summary>
		/// Size of this control
		/// </summary>
		public override Size WindowSize
		{
			get
			{
				return new Size(450, 400);
			}
		}

		/// <summary>
		/// Size content
		/// </summary>
		public override SizeToContent SizeToContentProperty
		{
			get
			{
				return SizeToContent.Height;
			}
		}

		/// <summary>
		/// Window buttons to used
		/// </summary>
		public override EnumButtons WindowButtons
		{
			get
			{
				return EnumButtons.Cancel | EnumButtons.Ok;
			}
		}
		#endregion
		#region IDialogResult implimentation
		/// <summary>
		/// Set by OnSave or OnCancel and read by ShowInput after the window returns.
		/// </summary>
		public System.Windows.Forms.DialogResult DialogResult { get; set; }
		#endregion

		internal override void OnSave()
		{
			// The result is OK only when the last check found that the two passwords matched.
			if (ValidationError == "")
				DialogResult = System.Windows.Forms.DialogResult.OK;
			else
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		internal override void OnCancel()
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		#region chiken & egg

		public InputPasswordWindow()
		{
			InitializeComponent();
			// Run once at the start so that two empty boxes mark the control as not valid before
			// any typing.
			checkPassword();
			passwordStrengthText.Content = Translation.dictionary.Instance["Password strength"];
		}


		public static bool ShowInput(ref string output)
		{
			InputPasswordWindow input = new InputPasswordWindow();
			input.nTextBoxPassword.Title = Translation.dictionary.Instance["Password"];
			// The handlers are wired here and not in the constructor, so an instance built
			// directly does not recheck as the user types.
			input.nTextBoxPassword.textBox_Value.PasswordChanged += input.textBox_Value_PasswordChanged;
			input.nTextBoxPasswordRepeat.textBox_Value.PasswordChanged += input.textBox_Value_PasswordChanged;
			input.nTextBoxPasswordRepeat.Title = Translation.dictionary.Instance["Repeat password"];
			Show.ControlInWindow(input);
			if (input.DialogResult == SysWin.DialogResult.OK)
			{
				// The first box's value is returned; on cancel, output is left as it was.
				output = input.nTextBoxPassword.Value;
				return (true);
			}
			else
				return (false);
		}

		private void textBox_Value_PasswordChanged(object sender, RoutedEventArgs e)
		{
			checkPassword();
		}

		private void checkPassword()
		{
			string password = nTextBoxPassword.textBox_Value.Password;
			scoreControl.PasswordScore = PasswordAdvisor.CheckStrength(nTextBoxPassword.textBox_Value.Password);
			// With both boxes empty, the control is marked not valid, but ValidationError keeps
			// its previous value.
			if (nTextBoxPassword.textBox_Value.Password == "" && nTextBoxPasswordRepeat.textBox_Value.Password == "")
			{
				NoValidationError = false;
				return;
			}
			// For example, "abc" against "abd" sets the mismatch message and blocks validity.
			if (nTextBoxPassword.textBox_Value.Password != nTextBoxPasswordRepeat.textBox_Value.Password)
			{
				NoValidationError = false;
				ValidationError = Translation.dictionary.Instance["Retyped password does not match"];
			}
			else
			{
				NoValidationError = true;
				ValidationError = "";
			}
		}

		private void ToolWindowBase_Loaded(object sender, RoutedEventArgs e)
		{
			nTextBoxPassword.SetFocus();
		}


		#endregion chiken & egg
	}
}
