/*
 * Lets a user edit the employee groups of one server: Refresh asks the server for the groups, and
 * Add, Remove and renaming change the local copy. Save then sends only the new, modified and
 * removed groups. Server replies arrive in OnCommandResult, which rebuilds the list through
 * FillGroups on the UI dispatcher and then re-enables editing in OnCommandEnd. Each group is
 * wrapped in a SaikEmployeeGroupViewModel that shares this object's Groups, OSaikPersons and
 * oldGroupsFromServer lists. oldGroupsFromServer holds the last server copy, which Save compares
 * against. SaveEnabled and GroupsEnabled are switched off while a request is in flight and gate
 * the commands.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Translation;
using Utilities;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Client.Helpers;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Client.Permissions.Saik.GroupsAndTimezones
{
	internal class SaikManageEmployeeGroupsViewModel : SaikManageGroupBaseViewModel
	{
		private SaikEmployeeGroupViewModel selected;
		private bool _saveEnabled;
		/// <summary>
		/// Shared by CanSave and CanRefresh, so the read-only message appears at most once for this
		/// view model's lifetime, whichever check runs first.
		/// </summary>
		private bool readOnlyMessageShown;
		private bool _groupsEnabled;

		private bool _progressBarVisibility;

		private ICollectionView groupsCollection;

		/// <summary>
		/// Groups that existed on the server and were removed here; they are no longer in Groups,
		/// so Save appends them separately, and FillGroups clears them.
		/// </summary>
		List<SaikEmployeeGroup> _removedGroups;


		/// <summary>
		/// Invoked from every catch block before the error is logged.
		/// </summary>
		internal Action ErrorWindow { get; set; }
		/// <summary>
		/// Called with true after a save returns the new group list, and with false when a save
		/// returns a text result instead.
		/// </summary>
		internal Action<bool> CloseWindow { get; set; }

		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }
		public RelayCommand RefreshCommand { get; private set; }
		public RelayCommand AddCommand { get; private set; }
		public RelayCommand RemoveCommand { get; private set; }

		/// <summary>
		/// A new selection is refused while any error exists, and HasAnyError includes the current
		/// selection's errors, so the user cannot leave an invalid group; an accepted non-null
		/// selection is loaded.
		/// </summary>
		public SaikEmployeeGroupViewModel SelectedElement
		{
			get { return this.selected; }
			set
			{
				if (!this.HasAnyError)
					if (this.SetProperty(ref this.selected, value))
						if (value != null)
							value.Load();
			}
		}
		public bool SaveEnabled { get { return _saveEnabled; } set { SetProperty(ref _saveEnabled, value); } }

		public bool GroupsEnabled { get { return _groupsEnabled; } set { SetProperty(ref _groupsEnabled, value); } }
		public SaikManageEmployeeGroupsViewModel(INavigator n, long id, string name)
			: base(n, id, name)
		{
			this.CancelCommand = new RelayCommand(Cancel);
			this.SaveCommand = new RelayCommand(Save, CanSave);
			this.RefreshCommand = new RelayCommand(Refresh, CanRefresh);
			this.AddCommand = new RelayCommand(Add, CanAdd);
			this.RemoveCommand = new RelayCommand(Remove, CanRemove);
			
				// This object's own property changes also run OnPropChanged, so Add and Remove
				// availability follows changes to SaveEnabled, GroupsEnabled and the selection.
				PropertyChanged += OnPropChanged;

			
			_removedGroups = new List<SaikEmployeeGroup>();

			AddCommand.RaiseCanExecuteChanged();
			RemoveCommand.RaiseCanExecuteChanged();
			RefreshCommand.RaiseCanExecuteChanged();
		}

		private bool CanSave(object obj)
		{
			// In read-only mode this also shows a message, once.
			if (ClientMethods.CheckServerReadOnlyMode())
			{
				if (!readOnlyMessageShown)
				{
					readOnlyMessageShown = true;
					ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
				}
				return false;
			}
			return this.SaveEnabled;
		}
		/// <summary>
		/// Returns true when nothing is selected, or when no group names the selected group as its
		/// parent (compared as strings) and no employee belongs to it. groupEmpty and personEmpty
		/// are set when such a child group or member is found.
		/// </summary>
		private bool GroupIsEmpty()
		{
			bool result = true;
			if (SelectedElement != null)
			{
				bool groupEmpty = false;
				bool personEmpty = false;
				if (Groups != null && Groups.Where(x => x.Parent.Item1 == SelectedElement.GroupId.ToString()).FirstOrDefault() != null)
					groupEmpty = true;
				if (OSaikPersons != null && OSaikPersons.Where(x =>
				   {
					   var employee = x as SaikEmployeeViewModel;
					   if (employee != null)
					   {
						   return employee.Group.Item1 == SelectedElement.GroupId;
					   }
					   return false;
				   }).FirstOrDefault() != null)
					personEmpty = true;
				if (groupEmpty || personEmpty) result = false;

			}
			return result;
		}
		/// <summary>
		/// Only groups that came from the server are marked Deleted and queued in _removedGroups
		/// for Save. A group added in this session is simply dropped from Groups. The search is
		/// cleared first, so the filtered view shows the full list again.
		/// </summary>
		private void Remove(object obj)
		{
			try
			{
				if (GroupIsEmpty())
				{
					if (SelectedElement.Group.Changed != SaikPersonModified.New)
					{
						SelectedElement.Group.Changed = SaikPersonModified.Deleted;
						_removedGroups.Add(SelectedElement.Group);
						SelectedElement.PropertyChanged -= OnPropChanged;
					}
					if (IsSearching) FindGroup = "";
					SaveEnabled = true;
					Groups.Remove(SelectedElement);

					SaveCommand.RaiseCanExecuteChanged();

					if (Groups.Count == 0)
						SelectedElement = null;
				}
				else
				{
					ShowError(dictionary.Instance["Group is not empty"]);
				}
			}
			catch (Exception ex)
			{
				if (ErrorWindow != null) ErrorWindow();
				RefreshCommand.RaiseCanExecuteChanged();
				AddCommand?.RaiseCanExecuteChanged();
				RemoveCommand?.RaiseCanExecuteChanged();
				LogsTools.AddErrorToFileWithInnerExceptions("SaikManageEmployeeGroupsViewModel remove ", ex);
			}
		}
		/// <summary>
		/// Only groups with an id above 5 can be removed; for example, id 3 keeps the command
		/// disabled and id 6 enables it.
		/// </summary>
		private bool CanRemove(object obj)
		{
			return this.SelectedElement != null && this.SelectedElement.GroupId > 5;
		}
		/// <summary>
		/// A Name change, coming from a group or from this object, revalidates the selected group's
		/// Name. Add and Remove are then re-evaluated, because the validation can change
		/// HasAnyError.
		/// </summary>
		private void OnPropChanged(object sender, PropertyChangedEventArgs e)
		{
			if (this.SelectedElement != null && e.PropertyName == "Name")
			{
				this.SelectedElement.Validate("Name");
			}
			AddCommand.RaiseCanExecuteChanged();
			RemoveCommand.RaiseCanExecuteChanged();
		}
		/// <summary>
		/// Creates a local group flagged New, with parent -1 and table 201, and gives it the shared
		/// lists so it can be validated against the other groups. Selecting it loads it, unless an
		/// existing error blocks the selection.
		/// </summary>
		private void Add(object obj)
		{
			try
			{
				if (IsSearching) FindGroup = "";
				var model = new SaikEmployeeGroup();
				model.ParentGroupId = -1;
				model.ExternallGroupId = "";
				model.ExternallGroupParent = "";
				model.TableId = 201;
				model.Changed = SaikPersonModified.New;
				SaikEmployeeGroupViewModel m = new SaikEmployeeGroupViewModel(Navigator, model,
					this.ServerId, this.ServerName, oldGroupsFromServer);

				m.ErrorsChanged += OnErrorsChanged;
				m.PropertyChanged += OnPropChanged;
				m.OSaikPersons = OSaikPersons;
				m.Groups = Groups;
				SaveEnabled = true;
				Groups.Add(m);
				this.SelectedElement = m;
			}
			catch (Exception ex)
			{
				if (ErrorWindow != null) ErrorWindow();
				RefreshCommand.RaiseCanExecuteChanged();
				AddCommand?.RaiseCanExecuteChanged();
				RemoveCommand?.RaiseCanExecuteChanged();
				LogsTools.AddErrorToFileWithInnerExceptions("SaikManageEmployeeGroupsViewModel add error", ex);
				ShowError(dictionary.Instance["Unknown error"]);
			}
		}
		/// <summary>
		/// Equivalent to GroupsEnabled &amp;&amp; !HasAnyError.
		/// </summary>
		private bool CanAdd(object obj)
		{
			if (HasAnyError && !GroupsEnabled) return false;
			if (!GroupsEnabled) return false;
			return !HasAnyError;
		}
		/// <summary>
		/// Besides the read-only check, a server must be chosen (ServerId not 0) and no error may
		/// be pending.
		/// </summary>
		private bool CanRefresh(object obj)
		{
			bool databaseSelected = false;
			if (ClientMethods.CheckServerReadOnlyMode())
			{
				if (!readOnlyMessageShown)
				{
					readOnlyMessageShown = true;
					ClientMethods.ShowMessageWindow(Texts.ReadOnlyMode);
				}
				return false;
			}
			if (ServerId != 0)
				databaseSelected = true;
			if (HasAnyError)
				return false;
			if (!databaseSelected || HasAnyError)
				return false;
			else
				return true;
		}
		public bool ProgressBarVisibility { get { return _progressBarVisibility; } set { SetProperty(ref _progressBarVisibility, value); } }
		/// <summary>
		/// Locks editing and sends the refresh request; the reply is handled by OnCommandResult.
		/// ProgressBarVisibility is false while the request runs and becomes true again in
		/// OnCommandEnd or here on failure.
		/// </summary>
		private void Refresh(object obj)
		{
			try
			{
				this.SaveEnabled = false;
				this.GroupsEnabled = false;
				this.SelectedElement = null;
				this.RefreshCommand.RaiseCanExecuteChanged();
				MessageTransfer request = MessagesSender.Instance.SetSaikRefreshEmployeeGroups(this.ServerId);
				ProgressBarVisibility = false;
				HandleCommand(request);
			}
			catch (Exception ex)
			{
				SaveEnabled = true;
				this.SelectedElement = null;
				GroupsEnabled = true;
				ProgressBarVisibility = true;
				this.RefreshCommand.RaiseCanExecuteChanged();
				LogsTools.AddErrorToFileWithInnerExceptions("SaikManageGroups ReloadGroups: ", ex);
				if (ErrorWindow != null) ErrorWindow();
				ShowError(dictionary.Instance["Unknown error"]);
			}
			OnPropertyChanged("CanManageEmployees");
			OnPropertyChanged("CanAssignEmployePermissions");
		}
		public override bool HasAnyError
		{
			get
			{
				// Adds the selected group's validation errors to the base errors, so one invalid
				// group blocks Add, Refresh, a change of selection and, through OnErrorsChanged,
				// Save.
				return base.HasAnyError || (this.SelectedElement != null && this.SelectedElement.HasErrors);
			}
		}
		public override void OnErrorsChanged(object sender, DataErrorsChangedEventArgs e)
		{
			// Save follows validation: it becomes unavailable as soon as an error appears and
			// available again once all errors clear.
			SaveEnabled = !HasAnyError;
			SaveCommand.RaiseCanExecuteChanged();
		}
		/// <summary>
		/// Runs after every reply. Dispatcher.Invoke is synchronous, so FillGroups has finished
		/// before this sets SaveEnabled back to true, overriding FillGroups' false. Without
		/// CanManageEmployees, editing stays locked.
		/// </summary>
		public override void OnCommandEnd()
		{
			SaveEnabled = true;
			GroupsEnabled = true;
			Application.Current.Dispatcher.Invoke(() =>
			{
				ProgressBarVisibility = true;
			});
			OnPropertyChanged("CanManageEmployees");
			OnPropertyChanged("CanAssignEmployePermissions");
			if (!CanManageEmployees)
			{ 
				SaveEnabled = false;
				GroupsEnabled = false;
			}
		}
		/// <summary>
		/// A successful refresh or save that returns a group list rebuilds the groups, and a save
		/// also closes the window. A text result is shown as an error. ReturnError shows its text.
		/// A null message shows a communication error. Polling stops and OnCommandEnd runs in each
		/// case.
		/// </summary>
		public override void OnCommandResult(MessageTransfer msgTransfer)
		{
			if (msgTransfer != null)
			{
				if (msgTransfer.commandResult == CommandResult.Succeed)
				{
					if (msgTransfer.commandType == CommandType.RefreshSaikEmployeeGroups ||
						msgTransfer.commandType == CommandType.SaveSaikEmployeeGroup)
					{
						if (msgTransfer.result is List<SaikEmployeeGroup>)
						{
							Application.Current.Dispatcher.Invoke(() =>
							{
								this.FillGroups(msgTransfer.result as List<SaikEmployeeGroup>);
								if (msgTransfer.commandType == CommandType.SaveSaikEmployeeGroup)
									if (CloseWindow != null) CloseWindow(true);
							});
						}
						else
						{
							string result = msgTransfer.result as string;
							Application.Current.Dispatcher.Invoke(() =>
							{
								ShowError("Saik " + result);
								if (msgTransfer.commandType == CommandType.SaveSaikEmployeeGroup)
									if (CloseWindow != null) CloseWindow(false);
							});
						}
					}
				}
				if (msgTransfer.commandResult == CommandResult.ReturnError)
				{
					string result = msgTransfer.result as string;
					Application.Current.Dispatcher.Invoke(() =>
					{
						ShowError("Saik " + result);
					});
				}
				StopAskingForCommand();
				OnCommandEnd();
			}
			else
			{
				StopAskingForCommand();
				OnCommandEnd();
				Application.Current.Dispatcher.Invoke(() =>
				{
					MessageWindow.Show(dictionary.Instance["Communication error"], MessageBoxButton.OK);
				});
			}
		}




		public ICollectionView GroupsCollection
		{
			get { return this.groupsCollection; }
			private set
			{
				this.SetProperty(ref this.groupsCollection, value);
			}
		}
		public bool IsSearching
		{
			get { return string.IsNullOrEmpty(FindGroup) == false; }
		}

		private string _findUser = "";
		/// <summary>
		/// Each change re-runs GroupsFilter on the view.
		/// </summary>
		public string FindGroup
		{
			get { return this._findUser; }
			set
			{
				if (this.SetProperty(ref this._findUser, value))
				{
					GroupsCollection.Refresh();
				}
			}
		}

		/// <summary>
		/// Remembers the selected id and detaches the old wrappers' handlers so discarded items no
		/// longer drive this object. It then stores the server list as the new oldGroupsFromServer
		/// baseline, wraps a clone of each group, reselects by id and rebuilds the filtered view.
		/// </summary>
		private void FillGroups(List<SaikEmployeeGroup> saikEmployeeGroups)
		{
			try
			{
				if (IsSearching) FindGroup = "";
				long selectedID = SelectedElement != null ? SelectedElement.Group.GroupId : 0;
				foreach (var item in this.Groups)
				{
					item.PropertyChanged -= OnPropChanged;
					item.ErrorsChanged -= OnErrorsChanged;
				}
				this.Groups.Clear();
				_removedGroups.Clear();
				if (saikEmployeeGroups != null)
					oldGroupsFromServer = saikEmployeeGroups;
				else
					oldGroupsFromServer = new List<SaikEmployeeGroup>();
				if (saikEmployeeGroups != null && saikEmployeeGroups.Count > 0)
				{
					foreach (var oGroup in saikEmployeeGroups)
					{
						// Each wrapper edits a clone, so the baseline that Save compares against
						// keeps the server values.
						var clone = Cloner.CloneObject<SaikEmployeeGroup>(oGroup);
						SaikEmployeeGroupViewModel model = new SaikEmployeeGroupViewModel(Navigator, clone,
							this.ServerId, ServerName, oldGroupsFromServer);

						model.oldGroupsFromServer = oldGroupsFromServer;
						model.Groups = Groups;
						model.OSaikPersons = OSaikPersons;
						model.PropertyChanged += OnPropChanged;
						model.ErrorsChanged += OnErrorsChanged;
						this.Groups.Add(model);
					}
				}
				if (selectedID != 0)
					SelectedElement = Groups.Where(x => x.GroupId == selectedID).FirstOrDefault();
				GroupsCollection = CollectionViewSource.GetDefaultView(this.Groups);
				GroupsCollection.Filter = GroupsFilter;
				GroupsEnabled = true;
				SaveEnabled = false;
				SaveCommand.RaiseCanExecuteChanged();
				AddCommand.RaiseCanExecuteChanged();
				RefreshCommand.RaiseCanExecuteChanged();
			}
			catch (Exception ex)
			{
				if (ErrorWindow != null) ErrorWindow();
				GroupsEnabled = true;
				SaveEnabled = false;
				RefreshCommand.RaiseCanExecuteChanged();
				AddCommand?.RaiseCanExecuteChanged();
				RemoveCommand?.RaiseCanExecuteChanged();
				LogsTools.AddErrorToFileWithInnerExceptions("SaikManageEmployeeGroupsViewModel fill ", ex);
				ShowError(dictionary.Instance["Unknown error"]);
			}
			OnPropertyChanged("CanManageEmployees");
			OnPropertyChanged("CanAssignEmployePermissions");
		}
		/// <summary>
		/// Hides groups marked Deleted and, while searching, groups whose name does not contain the
		/// search text, ignoring case; for example, "ward" matches "Ward A" but not an unnamed
		/// group.
		/// </summary>
		private bool GroupsFilter(object item)
		{
			if (item is SaikEmployeeGroupViewModel == false)
				return false;
			if (item is SaikEmployeeGroupViewModel)
			{
				var person = (SaikEmployeeGroupViewModel)item;
				if (person.Group.Changed == SaikPersonModified.Deleted)
					return false;

				if (!string.IsNullOrEmpty(FindGroup))
				{
					if (string.IsNullOrEmpty(person.Name) || person.Name.IndexOf(FindGroup, StringComparison.OrdinalIgnoreCase) == -1)
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Each group is compared with the server copy that has the same GroupId, and a difference
		/// marks it Modified. Every group whose Changed flag is not None is then sent, together
		/// with the removed groups. If nothing changed, no request is made and editing is
		/// re-enabled at once.
		/// </summary>
		private void Save(object parameter)
		{
			try
			{
				ProgressBarVisibility = false;
				this.GroupsEnabled = false;
				this.SaveEnabled = false;
				this.RefreshCommand.RaiseCanExecuteChanged();
				AddCommand?.RaiseCanExecuteChanged();
				RemoveCommand?.RaiseCanExecuteChanged();
				var groups = new List<SaikEmployeeGroup>();
				if (oldGroupsFromServer != null)
				{
					foreach (var sp in Groups)
					{
						if (sp.Group.CompareTo(oldGroupsFromServer.Find(x => x.GroupId == sp.Group.GroupId))
							== DifferenceLevel.Modified)
						{
							sp.Group.Changed = SaikPersonModified.Modified;
						}
						if (sp.Group.Changed != SaikPersonModified.None)
							groups.Add(sp.Group);
					}
				}
				// Removed groups are added even when oldGroupsFromServer is null.
				groups.AddRange(_removedGroups);
				if (groups.Count > 0)
				{
					SaikPersonnelInfo personnelInfo = new SaikPersonnelInfo();
					personnelInfo.Groups = groups;
					personnelInfo.ServerId = ServerId;
					ProgressBarVisibility = false;
					var request = MessagesSender.Instance.SaikSaveEmployeeGroups(personnelInfo);
					HandleCommand(request);
				}
				else
				{
					this.GroupsEnabled = true;
					ProgressBarVisibility = true;
					this.SaveEnabled = true;
				}
			}
			catch (Exception ex)
			{
				if (ErrorWindow != null) ErrorWindow();
				SaveEnabled = true;
				ProgressBarVisibility = true;
				RefreshCommand.RaiseCanExecuteChanged();
				AddCommand?.RaiseCanExecuteChanged();
				RemoveCommand?.RaiseCanExecuteChanged();
				LogsTools.AddErrorToFileWithInnerExceptions("SaikManageEmployeeGroups Viewmodel save ", ex);
				ShowError(dictionary.Instance["Unknown error"]);
			}
			OnPropertyChanged("CanManageEmployees");
			OnPropertyChanged("CanAssignEmployePermissions");
		}

		private void Cancel(object parameter)
		{

		}
	}
}
