/*
 * A WPF open-file dialog that exposes the properties of a wrapped file browser control. Load is
 * enabled only while the browser's FileName names an existing file. Pressing Load, or the browser
 * raising FileSelected, checks the file again, raises FileOk so subscribers can cancel, and then
 * closes with DialogResult true. Close only hides the window until Dispose runs, and ShowDialog
 * resets state before it shows the window modally.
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
	/// Interaction logic for NOpenFileDialog.xaml
	/// </summary>
	public partial class NOpenFileDialog : Window, IDisposable
	{
		private bool disposing = false;

		public NOpenFileDialog()
		{
			InitializeComponent();
			Title = Translation.text_OpenFile;
			this.btnCancel.Content = Translation.text_Cancel;
			this.btnLoad.Content = Translation.text_Load;
		}

		/// <summary>
		/// Egna metoden som testar om filen finns innan den laddas
		/// </summary>
		public event CancelEventHandler FileOk;

		/// <summary>
		/// Handlers can set Cancel on the shared CancelEventArgs to keep the dialog open; if there
		/// are no subscribers, Cancel stays false.
		/// </summary>
		protected virtual void OnFileOk(CancelEventArgs e)
		{
			if (FileOk != null)
				this.FileOk(this, e);
		}

		public string FileName
		{
			get
			{
				return fileBrowser.FileName;
			}
			set
			{
				fileBrowser.FileName = value;
			}
		}

		public string[] FileNames
		{
			get
			{
				return fileBrowser.FileNames;
			}
		}

		public bool Multiselect
		{
			get
			{
				return fileBrowser.Multiselect;
			}
			set
			{
				 fileBrowser.Multiselect = value;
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
				return fileBrowser.InitialDirectory;
			}
			set
			{
				fileBrowser.InitialDirectory = value;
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

		private void btnLoad_Click(object sender, RoutedEventArgs e)
		{
			// A missing file does nothing and the dialog stays open; a FileOk handler that sets
			// Cancel also keeps it open.
			if (File.Exists(fileBrowser.FileName))
			{
				var ea = new CancelEventArgs();
				this.OnFileOk(ea);
				if (ea.Cancel)
					return;

				this.DialogResult = true;
				this.Close();
			}
		}

		/// <summary>
		/// If Dispose has not run, the close is turned into Hide, which ends base.ShowDialog and
		/// leaves the window ready for another ShowDialog.
		/// </summary>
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
			// Load starts disabled and is enabled by fileBrowser_FileChanged once an existing file
			// is chosen.
			btnLoad.IsEnabled = false;
			DialogResult = false;
			// The name is saved before RefreshContent and put back after it, so a FileName set
			// before showing survives the refresh; an empty name is not restored.
			string tFileName = this.FileName;
			this.fileBrowser.RefreshContent();
			if (!string.IsNullOrEmpty(tFileName))
				this.FileName = tFileName;

			base.ShowDialog();
			return DialogResult;
		}

		public void Dispose()
		{
			disposing = true;
			this.Owner = null;
			this.Close();
		}

		/// <summary>
		/// Selecting a file in the browser goes through the same checks and FileOk event as
		/// pressing Load.
		/// </summary>
		private void fileBrowser_FileSelected(object sender, EventArgs e)
		{
			btnLoad_Click(this, new RoutedEventArgs());
		}

		private void fileBrowser_FileChanged(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(fileBrowser.FileName) && System.IO.File.Exists(fileBrowser.FileName))
				btnLoad.IsEnabled = true;
			else
				btnLoad.IsEnabled = false;
		}
	}
}
