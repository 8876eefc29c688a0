/*
 * A WPF save-file dialog wrapping a file browser control. The FileName getter turns the browser's
 * name into a full path and, when AddExtension is set, appends DefaultExt if the name lacks that
 * extension. Save checks that path, asks before overwriting an existing file when OverwritePrompt
 * is set, raises FileOk so subscribers can cancel, and then closes with DialogResult true. Close
 * hides the window rather than closing it until Dispose runs.
 */
using Quasaren.Forms.FileDialog.Controls;
using Quasaren.Forms.CalviMex;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace Quasaren.Forms.FileDialog
{
	/// <summary>
	/// Interaction logic for NSaveFileDialog.xaml
	/// </summary>
	public partial class NSaveFileDialog : Window, IDisposable
	{
		private bool disposing = false;
		
		public NSaveFileDialog()
		{
			InitializeComponent();
			AddExtension = true;
			OverwritePrompt = true;
			Title = Translation.text_SaveAs;

			// The flags are combined with a bitwise OR, so the browser offers all four kinds of
			// drive by default.
			DiskTypesAllowed = AllowedDiskType.HardDrive | AllowedDiskType.FloppyDisk | AllowedDiskType.CD | AllowedDiskType.NetworkDrive;
			btnCancel.Content = Translation.text_Cancel;
			btnSave.Content = Translation.text_Save;
		}

		/// <summary>
		/// Egna metoden som testar om filen finns innan den sparas
		/// </summary>
		public event CancelEventHandler FileOk;

		protected virtual void OnFileOk(CancelEventArgs e)
		{
			if (FileOk != null)
				this.FileOk(this, e);
		}

		public string FileName
		{
			get
			{
				try
				{
					if (!string.IsNullOrWhiteSpace(fileBrowser.FileName))
					{
						// TrimStart('*') turns a filter-style DefaultExt such as "*.txt" into
						// ".txt"; "*.*" becomes ".*", which turns off appending.
						var extFilter = fileBrowser.DefaultExt.TrimStart('*');
						var info = new FileInfo(fileBrowser.FileName);
						// For example, a browser name of C:\docs\report with DefaultExt "*.txt"
						// has an empty Extension, so the result is C:\docs\report.txt. Leading
						// dots are ignored, but the comparison is case-sensitive, so report.TXT
						// becomes report.TXT.txt. An empty DefaultExt leaves the name unchanged.
						if (extFilter != ".*")
							if ((string.IsNullOrEmpty(info.Extension) || info.Extension.TrimStart('.') != extFilter.TrimStart('.')) && AddExtension)
							{
								if (!string.IsNullOrEmpty(fileBrowser.DefaultExt))
								{
									if (extFilter.StartsWith("."))
										return info.FullName + extFilter;
									else
										return info.FullName + "." + extFilter;
								}
							}

						return info.FullName;
					}
				}
				catch (System.Exception)
				{ }
				// A blank browser name, or any exception such as an invalid path or a null
				// DefaultExt, makes the getter return an empty string.
				return "";
			}
			set
			{
				fileBrowser.FileName = value;
			}
		}

		public string Filter
		{
			get
			{
				return fileBrowser.Filter;
			}
			set
			{
				fileBrowser.Filter = value;
			}
		}

		public int FilterIndex
		{
			get
			{
				return fileBrowser.FilterIndex;
			}

			set
			{
				fileBrowser.FilterIndex = value;
			}
		}

		public string DefaultExt
		{
			get
			{
				return fileBrowser.DefaultExt;
			}
			set
			{
				fileBrowser.DefaultExt = value;
			}
		}

		public string InitialDirectory
		{
			get
			{
				return fileBrowser.CurrentFolder;
			}
			set
			{
				fileBrowser.CurrentFolder = value;
			}
		}

		public bool AddExtension { get; set; }

		public bool OverwritePrompt { get; set; }

		public bool NewFolderAllowed
		{
			get
			{
				return fileBrowser.NewFolderAllowed;
			}
			set
			{
				fileBrowser.NewFolderAllowed = value;
			}
		}

		public bool DeleteFolderAllowed
		{
			get
			{
				return fileBrowser.DeleteFolderAllowed;
			}
			set
			{
				fileBrowser.DeleteFolderAllowed = value;
			}
		}

		public AllowedDiskType DiskTypesAllowed
		{
			get { return fileBrowser.DiskTypesAllowed; }
			set { fileBrowser.DiskTypesAllowed = value; }
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// When FileName is empty, FileInfo throws and the catch leaves the dialog open
				// without a message.
				var file = new FileInfo(FileName);
				// This rejects a name that is blank or is only an extension, such as ".txt", where
				// Name equals Extension.
				if (string.IsNullOrWhiteSpace(file.Name))
					return;
				if (file.Name == file.Extension)
					return;
				if (file.Exists)
				{
					// Answering No to the overwrite prompt returns without closing, so the user
					// can pick another name.
					if (OverwritePrompt)
					{
						if (MessageBox.Show(this, string.Format("{0} {1}", Translation.text_DoYouHaveOverwriteTheFile, FileName),
							Translation.text_FileExist, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
							return;
					}
				}
				var ea = new CancelEventArgs();
				this.OnFileOk(ea);
				if (ea.Cancel)
					return;

				this.DialogResult = true;
				this.Close();
			}
			catch (System.Exception)
			{ }
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			if (disposing == false)
			{
				e.Cancel = true;
				this.Hide();
			}
			base.OnClosing(e);
		}

		public new bool DialogResult { get; set; }

		public bool ShowDialog(System.Windows.Forms.Form form)
		{
			if (form != null)
			{
				WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
				windowInteropHelper.Owner = form.Handle;
			}

			return ShowDialog();
		}

		public bool ShowDialog(System.Windows.Window owner)
		{
			if (owner != null)
				this.Owner = owner;

			return ShowDialog();
		}

		public new bool ShowDialog()
		{
			Utils.SetLocationAtMonitorCenter(this);
			// Because the computed getter is used here, the value put back after RefreshContent is
			// the full path, possibly with DefaultExt already appended.
			string tFileName = this.FileName;
			this.fileBrowser.RefreshContent();
			if (!string.IsNullOrEmpty(tFileName))
				this.FileName = tFileName;

			DialogResult = false;
			base.ShowDialog();
			return DialogResult;
		}

		public void Dispose()
		{
			disposing = true;
			this.Owner = null;
			this.Close();
		}

		private void fileBrowser_FileChanged(object sender, EventArgs e)
		{
			// Unlike the open dialog, Save is enabled for any non-empty name, because the file
			// does not have to exist yet.
			if (string.IsNullOrEmpty(fileBrowser.FileName))
				btnSave.IsEnabled = false;
			else
				btnSave.IsEnabled = true;
		}
	}
}
