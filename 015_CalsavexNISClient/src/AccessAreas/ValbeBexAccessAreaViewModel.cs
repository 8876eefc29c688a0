/*
 * Edits which shared doors belong to one ValbeBex access area, and supplies the door picker used
 * for that. Ownership is kept both in each door's AreaId and in the area's DoorIds, and Add,
 * Remove and Clear update these in step. Add prepares the check, busy and checkability state on
 * the tree's components and opens DoorTreeViewModel through the navigator. It reads
 * Navigator.Result right after GoTo returns and then syncs OwnedDoors with the checked doors.
 * DoorTreeViewModel counts component changes to enable Save, and unsubscribes before returning
 * true or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Components;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.Collections;
using Translation;

namespace Calsavex.NIS.Client.AccessAreas
{
	internal class ValbeBexAccessAreaViewModel : AccessAreaViewModelBase
	{
		private IEnumerable<DoorComponent> _doors;
		private TreeNode<DeviceComponent> _root;
		private List<DoorComponent> _selectedDoors;

		public ValbeBexAccessAreaViewModel(INavigator navigator, ValbeBexAccessArea area, IEnumerable<DoorComponent> doors, TreeNode<DeviceComponent> root)
			: base(navigator)
		{
			ValbeBexArea = area;

			_doors = doors;
			_root = root;
			OwnedDoors = new ObservableCollection<DoorComponent>();
			_selectedDoors = new List<DoorComponent>();

			// OwnedDoors comes from AreaId, not from ValbeBexArea.DoorIds.
			foreach (var door in _doors)
			{
				if (door.AreaId == ValbeBexArea.Id)
				{
					OwnedDoors.Add(door);
				}
			}

			AddCommand = new RelayCommand(Add, CanAdd);
			RemoveCommand = new RelayCommand(Remove, CanRemove);
			SelectCommand = new RelayCommand<IList>(Select);
		}

		public ValbeBexAccessArea ValbeBexArea { get; private set; }
		public ObservableCollection<DoorComponent> OwnedDoors { get; private set; }

		public RelayCommand AddCommand { get; private set; }
		public RelayCommand RemoveCommand { get; private set; }
		public RelayCommand<IList> SelectCommand { get; private set; }

		public override AccessArea Area
		{
			get { return ValbeBexArea; }
		}

		/// <summary>
		/// Only frees the doors by resetting AreaId to 0. DoorIds and OwnedDoors are left
		/// unchanged.
		/// </summary>
		public override void Clear()
		{
			foreach (var door in OwnedDoors)
			{
				door.AreaId = 0;
			}
		}

		/// <summary>
		/// Adding is possible while at least one door in the shared list has no owning area, that
		/// is, AreaId 0.
		/// </summary>
		private bool CanAdd(object parameter)
		{
			foreach (var door in _doors)
			{
				if (door.AreaId == 0)
				{
					return true;
				}
			}

			return false;
		}

		private void Add(object parameter)
		{
			SetupComponents();
			var treeViewModel = new DoorTreeViewModel(Navigator, _root);
			Navigator.GoTo(treeViewModel);

			if (Navigator.Result)
			{
				var selectedDoors = new List<DoorComponent>();

				foreach (var door in _doors)
				{
					if (door.CanCheck && door.IsChecked)
					{
						selectedDoors.Add(door);
					}
				}

				// Syncs OwnedDoors with the checked doors. For example, with owned {1, 2} and
				// checked {2, 3}, door 1 is freed and door 3 is added. The loop runs backwards
				// because RemoveAt shifts later items.
				for (int i = OwnedDoors.Count - 1; i >= 0; i--)
				{
					if (!selectedDoors.Contains(OwnedDoors[i]))
					{
						OwnedDoors[i].AreaId = 0;
						ValbeBexArea.DoorIds.Remove(OwnedDoors[i].Id);
						OwnedDoors.RemoveAt(i);
					}
				}

				foreach (var selectedDoor in selectedDoors)
				{
					if (!OwnedDoors.Contains(selectedDoor))
					{
						selectedDoor.AreaId = ValbeBexArea.Id;
						ValbeBexArea.DoorIds.Add(selectedDoor.Id);
						OwnedDoors.Add(selectedDoor);
					}
				}

				AddCommand.RaiseCanExecuteChanged();
				// The change notification also reaches the parent's OnAreaChanged, so the edit
				// counts toward enabling Save.
				OnPropertyChanged("Doors");
			}
		}

		private void SetupComponents()
		{
			foreach (var node in _root)
			{
				if (node.Value != null)
				{
					var door = node.Value as DoorComponent;

					if (door != null)
					{
						door.CanCheck = true;
						door.IsChecked = OwnedDoors.Contains(door);
						// A door owned by another area is shown checkable but busy. Components
						// that are not doors cannot be checked and are always busy.
						door.IsBusy = door.AreaId != 0 && door.AreaId != ValbeBexArea.Id;
					}
					else
					{
						node.Value.CanCheck = false;
						node.Value.IsChecked = false;
						node.Value.IsBusy = true;
					}
				}
			}
		}

		private bool CanRemove(object parameter)
		{
			return _selectedDoors.Count > 0;
		}

		/// <summary>
		/// Frees each selected door in the same three places that Add updates.
		/// </summary>
		private void Remove(object parameter)
		{
			foreach (var door in _selectedDoors)
			{
				door.AreaId = 0;
				ValbeBexArea.DoorIds.Remove(door.Id);
				OwnedDoors.Remove(door);
			}

			AddCommand.RaiseCanExecuteChanged();
			OnPropertyChanged("Doors");
		}

		private void Select(IList selectedItems)
		{
			if (selectedItems == null)
			{
				_selectedDoors.Clear();
			}
			else
			{
				// Keeps a copy of the UI's current selection. A null list clears the selection,
				// and either way RemoveCommand's state is refreshed.
				_selectedDoors = selectedItems.Cast<DoorComponent>().ToList();
			}

			RemoveCommand.RaiseCanExecuteChanged();
		}
	}

	internal class DoorTreeViewModel : ViewModelBase
	{
		private INavigator _navigator;
		private int _version;
		private TreeNodeView<DeviceComponent> _treeView;

		public IEnumerable<TreeNode<DeviceComponent>> Roots
		{
			get { return _treeView.Root.Children; }
		}

		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }

		public DoorTreeViewModel(INavigator navigator, TreeNode<DeviceComponent> root)
		{
			_navigator = navigator;
			_treeView = TreeNodeView<DeviceComponent>.CreateView(root, c => c.Value is DoorComponent);

			foreach (var node in _treeView)
			{
				// IsLast is true for a node without a parent or for the last child of its parent.
				node.Value.IsLast = node.Parent == null || node.Parent.Children[node.Parent.Children.Count - 1] == node;
			}

			SaveCommand = new RelayCommand(Save, CanSave);
			CancelCommand = new RelayCommand(Cancel);

			Subscribe();
		}

		private bool CanSave(object parameter)
		{
			return _version > 0;
		}

		/// <summary>
		/// Handlers are removed before going back, so later changes to the shared components no
		/// longer touch this view model.
		/// </summary>
		private void Save(object parameter)
		{
			Unsubscribe();
			_navigator.GoBack(true);
		}

		private void Cancel(object parameter)
		{
			Unsubscribe();
			_navigator.GoBack(false);
		}

		private void Subscribe()
		{
			foreach (var node in _treeView)
			{
				if (node.Value != null)
				{
					node.Value.PropertyChanged += OnComponentChanged;
				}
			}
		}

		private void Unsubscribe()
		{
			foreach(var node in _treeView)
			{
				if(node.Value != null)
				{
					node.Value.PropertyChanged -= OnComponentChanged;
				}
			}
		}

		private void OnComponentChanged(object sender, PropertyChangedEventArgs e)
		{
			// The first counted change enables Save. Later changes only increase the counter.
			if (_version++ == 0)
			{
				SaveCommand.RaiseCanExecuteChanged();
			}
		}
	}
}
