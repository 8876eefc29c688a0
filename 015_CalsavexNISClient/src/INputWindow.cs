/*
 * Asks the user for a single line of text, showing a caption above the box and a default value
 * that is already filled in. The window title, the caption and the OK and Cancel labels are set up
 * front. Pressing OK reports acceptance through DialogResult. Focus goes to the box once the
 * window has loaded.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System.Windows;
using DorsaTor.CachedBitmapImages;
namespace Calsavex.NIS.Client
{
	/// <summary>
	/// Interaction logic for InputWindow.xaml
	/// </summary>
	public partial class InputWindow : ToolWindowBase
	{
		/// <summary>
		/// input window
		/// </summary>
		/// <param name="title">Title of window</param>
		/// <param name="text">Textbox title</param>
		/// <param name="output">Default textvalue</param>
		public InputWindow(string title, string text, string output)
		{
			InitializeComponent();
			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			this.SizeToContent = SizeToContent.Height;
			this.Title = title;
			// Input is capped at 256 characters.
			nTextBoxInput.textBox_Value.MaxLength = 256;
			nTextBoxInput.Title = text;
			nTextBoxInput.Value = output;
			// Puts the caret after the default text so that typing appends to it; output must not
			// be null because its Length is read here.
			nTextBoxInput.textBox_Value.SelectionStart = output.Length;
			this.buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
			this.buttonOk.Content = Translation.dictionary.Instance["OK"];
		}

		public bool TextBoxIsNotEmpty { get; set; }

		private void buttonOk_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void ToolWindowBase_Loaded(object sender, RoutedEventArgs e)
		{
			nTextBoxInput.SetFocus();
		}
	}
}
