/*
 * A WPF folder picker wrapping a folder tree control; it can be owned by a WinForms control, a
 * WinForms form or a WPF window. The owner overloads of ShowDialog set the owner and then call the
 * parameterless ShowDialog. That method centres the window, refreshes the tree, resets the result
 * and blocks until the window hides. Closing only hides the window until Dispose sets the
 * disposing flag, so one instance can be shown again and again. The OK and Cancel handlers record
 * the outcome in a shadowing DialogResult property.
 */
using Quasaren.Forms.FileDialog.Controls;
using Quasaren.Forms.CalviMex;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace Quasaren.Forms.FileDialog
{
	/// <summary>
	/// Interaction logic for NFolderBrowserDialog.xaml
	/// </summary>
	public partial class NFolderBrowserDialog : Window, IDisposable
	{
		private bool disposing = false;

		/// <summary>
		/// RootFolder and SelectedPath both read and write the tree's CurrentFolder, so setting
		/// either one changes both.
		/// </summary>
		public string RootFolder
		{
			get { return folderTree.CurrentFolder; }
			set { folderTree.CurrentFolder = value; }
		}

		public string SelectedPath
		{
			get { return folderTree.CurrentFolder; }
			set { folderTree.CurrentFolder = value; }
		}

		public string Description
		{
			get { return this.Title; }
			set { this.Title = value; }
		}

		public bool ShowNewFolderButton
		{
			get { return folderTree.NewFolderAllowed; }
			set { folderTree.NewFolderAllowed = value; }
		}

		public bool NewFolderAllowed
		{
			get { return folderTree.NewFolderAllowed; }
			set { folderTree.NewFolderAllowed = value; }
		}

		public bool DeleteFolderAllowed
		{
			get { return folderTree.DeleteFolderAllowed; }
			set { folderTree.DeleteFolderAllowed = value; }
		}

		public AllowedDiskType DiskTypesAllowed
		{
			get { return folderTree.DiskTypesAllowed; }
			set { folderTree.DiskTypesAllowed = value; }
		}

		public NFolderBrowserDialog()
		{
			InitializeComponent();
			btnCancel.Content = Translation.text_Cancel;
			btnOk.Content = Translation.text_OK;
			Title = Translation.text_SelectDirectory;
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		private void folderTree_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Unless Dispose has set disposing, the close is cancelled and the window is hidden
		/// instead, which ends the modal loop but keeps the instance usable.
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

		/// <summary>
		/// This plain property shadows Window.DialogResult; the base value returned by
		/// base.ShowDialog is ignored and this one is returned instead.
		/// </summary>
		public new bool DialogResult { get; set; }

		public bool ShowDialog(System.Windows.Forms.Control control)
		{
			if (control != null)
			{
				WindowInteropHelper windowInteropHelper = new WindowInteropHelper(this);
				// This sets the native owner handle, since a WinForms owner cannot be assigned to
				// Window.Owner.
				windowInteropHelper.Owner = control.Handle;
			}

			return ShowDialog();
		}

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
			this.folderTree.RefreshContent();
			// The reset means that closing through the title bar, which never sets DialogResult,
			// returns false.
			this.DialogResult = false;
			base.ShowDialog();
			return DialogResult;
		}

		public void Dispose()
		{
			disposing = true;
			this.Owner = null;
			this.Close();
		}
	}
}
