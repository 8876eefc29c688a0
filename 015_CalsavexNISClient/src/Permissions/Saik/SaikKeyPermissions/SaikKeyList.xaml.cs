/*
 * A WPF dialog for keys that runs on a view model. The internal constructor binds the view model,
 * gives it a close callback and starts a key refresh. Save runs the view model's save command and
 * closes with a true dialog result. Cancel or the view model's callback closes with false. A small
 * id-and-name type shows its name when displayed.
 */
using Calsavex.NIS.Common;
using System;
using Calsavex.NIS.Common.Entities;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikKeyPermissions
{
	public partial class SaikKeyList
	{
		public SaikKeyList()
		{
			InitializeComponent();
		}

		private SaikKeyListViewModel ViewModel { get; set; }

		/// <summary>
		/// Only this constructor sets ViewModel; after the parameterless one it stays null, which
		/// is why the handlers below check for null.
		/// </summary>
		internal SaikKeyList(SaikKeyListViewModel vm)
			: this()
		{
			ViewModel = vm;
			ViewModel.CloseWindow = CloseThisWin;
			DataContext = ViewModel;
			Title = Translation.Texts.Keys;
			RefreshKeys();
		}

		private async void RefreshKeys()
		{
			await Task.Run(() =>
			{
				// The pool thread invokes straight back onto the UI thread, so the refresh command
				// runs on the UI thread but only after the constructor has returned.
				Dispatcher.Invoke(() =>
				{
					if(ViewModel != null)
					{
						if(ViewModel.RefreshKeysCommand.CanExecute(null))
						{
							ViewModel.RefreshKeysCommand.Execute(null);
						}
					}
				});
			});
		}

		private void CloseThisWin()
		{
			DialogResult = false;
			DoClose();
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			DoClose();
		}

		/// <summary>
		/// If the save command cannot execute, nothing happens and the dialog stays open.
		/// </summary>
		private void btnSave_Click(object sender, RoutedEventArgs e)
		{
			if(ViewModel != null && ViewModel.SaveCommand.CanExecute(null))
			{
				ViewModel.SaveCommand.Execute(null);
				DialogResult = true;
				DoClose();
			}
		}
	}
	public class SaikKeyTypeItem : IIdentifiable
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public SaikKeyTypeItem(long id, string name)
		{
			Id = id;
			Name = name;
		}
		/// <summary>
		/// Returning Name lets lists and combo boxes show the name without a template.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
