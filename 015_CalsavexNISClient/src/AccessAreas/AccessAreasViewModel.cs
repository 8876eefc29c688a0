/*
 * Loads access areas with their door tree on a background thread, then manages their list,
 * selection, name checks and saving. LoadAsync calls CreateData off the UI thread. CreateData
 * builds the device tree, wraps door nodes as shared DoorComponent instances, keeps the
 * ValbeBex-settable ones and builds one view model per stored area. Every area view model has a
 * name rule and a PropertyChanged subscription to OnAreaChanged. That handler keeps
 * _selectedAreas, SelectedArea and the _version change counter in step, and _version gates
 * SaveCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Client.Components;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.Collections;
using Calsavex.NIS.Common.Entities;
using Calsavex.NIS.Common.Helpers;
using ZENRIREN.Entities;
using Translation;

namespace Calsavex.NIS.Client.AccessAreas
{
	internal abstract class AccessAreaViewModelBase : ValidatableViewModelBase
	{
		private bool _isSelected;

		public abstract AccessArea Area { get; }
		public abstract void Clear();

		protected AccessAreaViewModelBase(INavigator navigator)
			: base(navigator)
		{
		}

		/// <summary>
		/// The area's own Name rule runs before PropertyChanged is raised, so OnAreaChanged
		/// revalidates the other areas only after this one is checked.
		/// </summary>
		public string Name
		{
			get { return Area.Name; }
			set
			{
				if (Area.Name != value)
				{
					Area.Name = value;
					Validate(nameof(Name));
					OnPropertyChanged(nameof(Name));
				}
			}
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set { SetProperty(ref _isSelected, value); }
		}
	}

	internal class AccessAreasViewModel : ViewModelBase
	{
		private readonly INavigator _navigator;
		private readonly ITorlaren _torlaren;

		private int _version;
		private List<DoorComponent> _doors;
		private TreeNode<DeviceComponent> _root;
		private List<AccessAreaViewModelBase> _selectedAreas;

		private AccessAreaViewModelBase _selectedArea;
		private ObservableCollection<AccessAreaViewModelBase> _areas;

		public ObservableCollection<AccessAreaViewModelBase> Areas
		{
			get { return _areas; }
			private set { SetProperty(ref _areas, value); }
		}

		/// <summary>
		/// Raising the two derived properties here keeps the ValbeBex detail panel bound to the
		/// current single selection.
		/// </summary>
		public AccessAreaViewModelBase SelectedArea
		{
			get { return _selectedArea; }
			set
			{
				if (SetProperty(ref _selectedArea, value))
				{
					OnPropertyChanged(nameof(SelectedValbeBexArea));
					OnPropertyChanged(nameof(IsSelectedValbeBexArea));
				}
			}
		}

		public ValbeBexAccessAreaViewModel SelectedValbeBexArea
		{
			get { return SelectedArea as ValbeBexAccessAreaViewModel; }
		}

		public bool IsSelectedValbeBexArea
		{
			get { return SelectedValbeBexArea != null; }
		}

		public RelayCommand AddCommand { get; private set; }
		public RelayCommand RemoveCommand { get; private set; }
		public RelayCommand CancelCommand { get; private set; }
		public RelayCommand SaveCommand { get; private set; }

		public AccessAreasViewModel(INavigator navigator, ITorlaren torlaren)
		{
			_navigator = navigator;
			_torlaren = torlaren;
			_doors = new List<DoorComponent>();
			_areas = new ObservableCollection<AccessAreaViewModelBase>();
			_selectedAreas = new List<AccessAreaViewModelBase>();

			AddCommand = new RelayCommand(Add);
			RemoveCommand = new RelayCommand(Remove, CanRemove);
			CancelCommand = new RelayCommand(Cancel);
			SaveCommand = new RelayCommand(Save, CanSave);
		}

		/// <summary>
		/// If CreateData throws, the message is shown and the current tree, doors and areas stay as
		/// they were.
		/// </summary>
		public async Task LoadAsync()
		{
			var data = new Data();

			try
			{
				data = await Task.Run(CreateData);
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
				return;
			}

			// These assignments run after the await, on the context that called LoadAsync.
			_root = data.ValbeBexTree;
			_doors = data.ValbeBexDoors;
			Areas = data.Areas;
		}

		/// <summary>
		/// Unsubscribe walks Areas, so it must run before Areas is cleared.
		/// </summary>
		public void Unload()
		{
			Unsubscribe();
			_doors.Clear();
			Areas.Clear();
			_selectedAreas.Clear();

			SelectedArea = null;
		}

		/// <summary>
		/// The doors list and the filtered tree hold the same DoorComponent instances. Later AreaId
		/// and IsChecked changes made through either one show in both.
		/// </summary>
		private Data CreateData()
		{
			var data = new Data();
			var valbeBexTree = CreateTree();
			var doors = CreateDoors(valbeBexTree);

			var valbeBexTreeView = TreeNodeView<DeviceComponent>.CreateView(valbeBexTree, n => n.Value.Component is IValbeBexSettableDoor);
			data.ValbeBexTree = valbeBexTreeView.Root;
			data.ValbeBexDoors = doors.Where(c => c.Component is IValbeBexSettableDoor).ToList();

			CreateAreas(data);
			return data;
		}

		private TreeNode<DeviceComponent> CreateTree()
		{
			var appObjects = _torlaren.AppObjects.GetAll();

			if (appObjects == null)
			{
				return null;
			}

			var builder = new TreeBuilder<AppObject>(new AppObjectParentsProvider());

			// An empty AppObject is added as an artificial root so every loaded object hangs under
			// a single node.
			var root = new AppObject();
			builder.Add(root);
			builder.Add(appObjects);
			builder.Resolve();
			return builder.ToTree(root, new DeviceNodeValueFactory());
		}

		private List<DoorComponent> CreateDoors(TreeNode<DeviceComponent> tree)
		{
			if (tree == null)
			{
				return null;
			}

			var doors = new List<DoorComponent>();

			foreach (var node in tree)
			{
				// Each matching node's value is replaced by a DoorComponent built from that node,
				// so the door list and the tree share the same objects.
				if (node.Value != null && node.Value.Component is IAccessDoor)
				{
					var door = new DoorComponent(node);
					node.Value = door;
					doors.Add(door);
				}
			}

			return doors	;
		}

		private void CreateAreas(Data data)
		{
			var areas = _torlaren.AccessAreas.GetAll();
			data.Areas = new ObservableCollection<AccessAreaViewModelBase>();

			foreach (var area in areas)
			{
				AccessAreaViewModelBase viewModel = null;

				if (area is ValbeBexAccessArea)
				{
					viewModel = CreateValbeBexArea(data, (ValbeBexAccessArea)area);
				}

				viewModel.AddRule(nameof(AccessAreaViewModelBase.Name), () => ValidateAreaName(viewModel));
				viewModel.PropertyChanged += OnAreaChanged;
				data.Areas.Add(viewModel);
			}
		}

		/// <summary>
		/// Writes AreaId on the shared doors from the area's DoorIds. The view model constructor
		/// then reads AreaId to fill OwnedDoors. If two areas list the same door, the area
		/// processed later keeps it.
		/// </summary>
		private AccessAreaViewModelBase CreateValbeBexArea(Data data, ValbeBexAccessArea area)
		{
			foreach (var door in data.ValbeBexDoors)
			{
				if (area.DoorIds.Contains(door.Id))
				{
					door.AreaId = area.Id;
				}
			}

			return new ValbeBexAccessAreaViewModel(_navigator, area, data.ValbeBexDoors, data.ValbeBexTree);
		}

		/// <summary>
		/// Deselecting first leaves the new area as the only selected one, so OnAreaChanged makes
		/// it SelectedArea. The new area gets a fresh id and a translated default name, for example
		/// "AccessArea" text followed by 42. The call with null arguments counts as a change and
		/// can enable Save.
		/// </summary>
		private void Add(object parameter)
		{
			DeselectAll();

			long id = _torlaren.IdProvider.CreateId();
			ValbeBexAccessArea area = new ValbeBexAccessArea { Id = id, Name = $"{dictionary.Instance["AccessArea"]} {id}" };
			ValbeBexAccessAreaViewModel viewModel = new ValbeBexAccessAreaViewModel(_navigator, area, _doors, _root);

			AddArea(viewModel);
			OnAreaChanged(null, null);
		}

		private void DeselectAll()
		{
			// Setting IsSelected to false fires OnAreaChanged, which removes the area from
			// _selectedAreas. Walking backwards keeps the remaining indices valid.
			for (int i = _selectedAreas.Count - 1; i >= 0; i--)
			{
				_selectedAreas[i].IsSelected = false;
			}
		}

		private bool CanRemove(object parameter)
		{
			return _selectedAreas.Count > 0;
		}

		private void Remove(object parameter)
		{
			var areas = _selectedAreas;

			// RemoveArea clears IsSelected, and through OnAreaChanged that drops the last item
			// from this same list. The backward loop therefore always reaches a valid index.
			for (int i = areas.Count - 1; i >= 0; i--)
			{
				RemoveArea(areas[i]);
			}

			OnAreaChanged(null, null);
		}

		/// <summary>
		/// Save stays disabled until at least one change has been counted and no area has a
		/// validation error.
		/// </summary>
		private bool CanSave(object parameter)
		{
			if (_version == 0)
			{
				return false;
			}

			foreach (var area in Areas)
			{
				if (area.HasErrors)
				{
					return false;
				}
			}

			return true;
		}

		private void Save(object parameter)
		{
			var areas = Areas.Select(a => a.Area).ToList();
			if (!_torlaren.AccessAreas.TrySet(areas))
			{
				System.Windows.MessageBox.Show(dictionary.Instance["Operation failed."]);
			}
		}

		private void Cancel(object parameter)
		{
		}

		private void Unsubscribe()
		{
			foreach (var area in Areas)
			{
				area.RemoveRules();
				area.PropertyChanged -= OnAreaChanged;
			}
		}

		private void OnAreaChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the first change, the step from 0 to 1, can change CanSave's answer about
			// changes. So CanExecuteChanged is raised just then.
			if (_version++ == 0)
			{
				SaveCommand.RaiseCanExecuteChanged();
			}

			var area = sender as AccessAreaViewModelBase;

			if (area != null)
			{
				// One rename can make another area valid or invalid. For example, areas "A" and
				// "A" both fail until one is renamed, and then the other must be revalidated.
				if (e.PropertyName == nameof(AccessAreaViewModelBase.Name))
				{
					foreach (var a in Areas)
					{
						if (a != area)
						{
							a.Validate(nameof(AccessAreaViewModelBase.Name));
						}
					}
				}
				else if (e.PropertyName == nameof(AccessAreaViewModelBase.IsSelected))
				{
					if (area.IsSelected)
					{
						_selectedAreas.Add(area);
					}
					else
					{
						_selectedAreas.Remove(area);
					}

					// SelectedArea is set only when exactly one area is selected. With zero or
					// several selected areas it is null.
					if (_selectedAreas.Count == 1)
					{
						SelectedArea = _selectedAreas[0];
					}
					else
					{
						SelectedArea = null;
					}

					RemoveCommand.RaiseCanExecuteChanged();
				}
			}
		}

		/// <summary>
		/// The rule and handler are attached before IsSelected is set, so the selection change
		/// reaches OnAreaChanged and adds the area to _selectedAreas.
		/// </summary>
		private void AddArea(AccessAreaViewModelBase area)
		{
			area.AddRule(nameof(AccessAreaViewModelBase.Name), () => ValidateAreaName(area));
			area.PropertyChanged += OnAreaChanged;
			area.Validate(nameof(AccessAreaViewModelBase.Name));

			Areas.Add(area);
			area.IsSelected = true;
		}

		private void RemoveArea(AccessAreaViewModelBase area)
		{
			// Deselecting while the area is still subscribed updates _selectedAreas and
			// SelectedArea. Clear then frees the area's doors. The final synthetic Name change
			// revalidates the remaining areas, because a duplicate name may have disappeared.
			area.IsSelected = false;
			Areas.Remove(area);
			area.RemoveRules();
			area.PropertyChanged -= OnAreaChanged;
			area.Clear();
			OnAreaChanged(area, new PropertyChangedEventArgs(nameof(AccessAreaViewModelBase.Name)));
		}

		/// <summary>
		/// Compares against every other area in Areas. An area is never a duplicate of itself, but
		/// any shared name fails all areas that carry it.
		/// </summary>
		private RuleResult ValidateAreaName(AccessAreaViewModelBase area)
		{
			if (Areas.Where(a => a != area && a.Name == area.Name).FirstOrDefault() == null)
			{
				return RuleResult.Valid;
			}

			return new RuleResult("Name must be unique");
		}

		/// <summary>
		/// Carries the background thread's results back to LoadAsync in one object.
		/// </summary>
		private class Data
		{
			public TreeNode<DeviceComponent> ValbeBexTree { get; set; }
			public List<DoorComponent> ValbeBexDoors { get; set; }
			public ObservableCollection<AccessAreaViewModelBase> Areas { get; set; }
		}
	}
}
