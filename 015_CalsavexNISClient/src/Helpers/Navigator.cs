/*
 * Keeps a stack of view models for nested dialogs. GoTo picks the view class that matches the
 * model's runtime type, pushes the model, clears Result and shows the view in a window. GoBack
 * records the outcome in Result and pops the model. CurrentViewModel reads the top of the stack,
 * so each GoBack must pair with an earlier GoTo.
 */
using System.Collections.Generic;
using Calsavex.NIS.Client.AccessAreas;
using Calsavex.NIS.Client.AccessGroups;
using Calsavex.NIS.Client.AccessHolders;
using Calsavex.NIS.Client.Cards;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Permissions.Saik.SaikKeyPermissions;
using Calsavex.NIS.Client.Permissions.Saik.SaikPermissions;
using Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions;
using Calsavex.NIS.Client.Permissions.CaltetoPermission;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client.Helpers
{
	/// <summary>
	/// Класс для навигации между контролами.
	/// </summary>
	internal class Navigator : INavigator
	{
		/// <summary>
		/// ViewModel текущего контрола.
		/// </summary>
		private Stack<ViewModelBase> _viewModels;

		/// <summary>
		/// Конструктор навигатора.
		/// </summary>
		public Navigator()
		{
			_viewModels = new Stack<ViewModelBase>();
			// The null sentinel makes CurrentViewModel return null before any GoTo instead of Peek
			// throwing on an empty stack. A GoBack with no matching GoTo pops the sentinel, and
			// CurrentViewModel then throws InvalidOperationException.
			_viewModels.Push(null);
		}

		/// <summary>
		/// Итоговый результат работы контрола.
		/// </summary>
		public bool Result { get; private set; }

		/// <summary>
		/// ViewModel, который отображается сейчас.
		/// </summary>
		public ViewModelBase CurrentViewModel
		{
			get { return _viewModels.Peek(); }
		}

		/// <summary>
		/// Контрол, который отображается сейчас.
		/// </summary>
		public CfgControl CurrentView { get; private set; }

		/// <summary>
		/// Перейти на новый контрол, который описывается указанной моделью представления.
		/// </summary>
		/// <param name="viewModel">Модель представления примененяемого контрола.</param>
		public void GoTo(ViewModelBase viewModel)
		{
			// Checks run in order and the first matching type wins; each branch passes the typed
			// model to its view's constructor.
			if (viewModel is DoorTreeViewModel doorTreeViewModel)
			{
				CurrentView = new DoorTreeView(doorTreeViewModel);
			}
			else if (viewModel is AreasAndDoorsViewModel areasAndDoorsViewModel)
			{
				CurrentView = new AreasAndDoorsView(areasAndDoorsViewModel);
			}

			else if (viewModel is AddCardRangeViewModel addCardRangeViewModel)
			{
				CurrentView = new AddCardRangeView(addCardRangeViewModel);
			}
			else if (viewModel is AddCardsViewModel addCardsViewModel)
			{
				CurrentView = new AddCardsView(addCardsViewModel);
			}
			else if (viewModel is AddDoorPermissionViewModel addDoorPermissionViewModel)
			{
				// The door, level, zone, location and function add models all share
				// AddPermissionView.
				CurrentView = new AddPermissionView(addDoorPermissionViewModel);
			}
			else if (viewModel is EditPermissionViewModel editPermissionViewModel)
			{
				CurrentView = new EditPermissionView(editPermissionViewModel);
			}
			else if (viewModel is AddLevelPermissionViewModel addLevelPermissionViewModel)
			{
				CurrentView = new AddPermissionView(addLevelPermissionViewModel);
			}
			else if (viewModel is AddZonePermissionViewModel addZonePermissionViewModel)
			{
				CurrentView = new AddPermissionView(addZonePermissionViewModel);
			}
			else if (viewModel is AddLocationPermissionViewModel addLocationPermissionViewModel)
			{
				CurrentView = new AddPermissionView(addLocationPermissionViewModel);
			}
			else if (viewModel is AddFunctionPermissionViewModel addFunctionPermissionViewModel)
			{
				CurrentView = new AddPermissionView(addFunctionPermissionViewModel);
			}

			else if (viewModel is AddSaikKeyPermissionViewModel addSaikKeyPermissionViewModel)
			{
				// The three Saik add models share SaikAddPermission, while edits go to
				// SaikEditPermission.
				CurrentView = new SaikAddPermission(addSaikKeyPermissionViewModel);
			}
			else if (viewModel is AddSaikEmployeeKeyPermissionViewModel addSaikEmployeeKeyPermissionViewModel)
			{
				CurrentView = new SaikAddPermission(addSaikEmployeeKeyPermissionViewModel);
			}
			else if (viewModel is AddSaikEmployeeTimezoneViewModel addSaikEmployeeTimezoneViewModel)
			{
				CurrentView = new SaikAddPermission(addSaikEmployeeTimezoneViewModel);
			}
			else if (viewModel is EditSaikPermissionViewModel editSaikPermissionViewModel)
			{
				CurrentView = new SaikEditPermission(editSaikPermissionViewModel);
			}
			// The push comes after the view is built, so CurrentViewModel switches to the new
			// model just before the window is shown.
			_viewModels.Push(viewModel);
			// Cleared before showing so that a true left by an earlier GoBack is not reported for
			// this view; only GoBack(true) sets it again.
			Result = false;
			Show.ControlInWindow(CurrentView);
		}

		/// <summary>
		/// Вернуться на предыдущий окно.
		/// </summary>
		public void GoBack(bool result)
		{
			// Result is written before the pop, so the caller sees the outcome while
			// CurrentViewModel already returns the previous model; CurrentView is not changed
			// here.
			Result = result;
			_viewModels.Pop();
		}
	}
}
