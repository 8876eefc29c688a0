/*
 * Keeps a folder path and its text box in step: a change to CurrentFolder shows in the text box,
 * and Return in the text box commits the typed path, but only when that folder exists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quasaren.Forms.FileDialog.Controls
{
	/// <summary>
	/// Interaction logic for FolderLocation.xaml
	/// </summary>
	public partial class FolderLocation : UserControl
	{
		bool preventSelect = false;

		public FolderLocation()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty CurrentFolderProperty = DependencyProperty.Register("CurrentFolder", typeof(string), typeof(FolderLocation), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnCurrentFolderChanged)));

		public string CurrentFolder
		{
			get { return (string)GetValue(CurrentFolderProperty); }
			set
			{
				if (!preventSelect)
				{
					// Guards against re-entry while SetValue runs its change callback; the flag
					// covers only writes made through this wrapper.
					preventSelect = true;
					SetValue(CurrentFolderProperty, value);
					preventSelect = false;
				}
			}
		}

		private static void OnCurrentFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((FolderLocation)d).OnCurrentFolderChanged(e);
		}

		protected virtual void OnCurrentFolderChanged(DependencyPropertyChangedEventArgs e)
		{
			// A path that doesn't exist leaves the text box showing its previous text.
			if (System.IO.Directory.Exists(CurrentFolder))
			{
				textBox.Text = e.NewValue as string;
			}
		}

		private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// A nonexistent path is ignored, so CurrentFolder keeps its old value.
				if (System.IO.Directory.Exists(textBox.Text))
				{
					CurrentFolder = textBox.Text;
				}
			}
		}
	}
}
