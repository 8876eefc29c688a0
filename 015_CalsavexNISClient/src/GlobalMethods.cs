/*
 * Implements the WPF client's side of the ClientMethods callbacks. Initialize stores a delegate to
 * each method here in ClientMethods, so shared client code can open windows, show messages, speak
 * text and refresh open views without referencing these WPF types. Refresh calls that may come
 * from other threads go through ObtainWindowOrControl. It looks on the UI thread for an open
 * window of the wanted type, or for such a control hosted in a controls window or a main window's
 * configuration tab, and the caller does nothing when none is found. Device popups build a row of
 * 150-wide buttons from an element's orders, and a click sends the order to the server after the
 * password check and any order dialog. Alarm and damage commits, Polon6000 tree lookups and
 * permission filtering read ClientSide.Instance's current objects and LoggedUser.Instance.
 */
#region Using Directives

using Calsavex;
using Calsavex.NIS;
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Client.ConnectionRestoring;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.Sleeper;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.ClientSide.Audio;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.DeviceTrouble;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Translation;
using Utilities;
using Utilities.Communication;
using DorsaTor.Essential;

#endregion

namespace Calsavex.NIS.Client
{
	internal sealed partial class GlobalMethods
	{
		/// <summary>
		/// Must run before any ClientMethods delegate is invoked; until then those members hold
		/// whatever they held before. Only the login window action comes from the caller; every
		/// other delegate points at a method of this class.
		/// </summary>
		internal static void Initialize(Action showLoginWindow)
		{
			ClientMethods.CloseOtherWindows = new Action(GlobalMethods.CloseOtherWindows);
			ClientMethods.AutoLoginAfterUserChange = new Action<string, string>(GlobalMethods.AutoLogin);
			ClientMethods.ShowLoginWindow = showLoginWindow;
			ClientMethods.GetNewMainWindow = new Func<int, int, IMainWindow>(GlobalMethods.GetNewMainWindow);
			ClientMethods.ShowEventWindow = new Action(GlobalMethods.ShowEventWindow);
			ClientMethods.ShowMessageWindow = new Action<string>(GlobalMethods.ShowMessageWindow);
			ClientMethods.ShowMessageWindowTimeout = new Action<string, int>(GlobalMethods.ShowMessageWindowTimeout);
			ClientMethods.ShowMessageWindowWithResult = new Func<string, string, MessageBoxResult>(GlobalMethods.ShowMessageWindowWithResult);
			ClientMethods.ShowPasswordWindow = new Func<bool>(GlobalMethods.ShowPasswordWindow);
			ClientMethods.ShowLockScreenPasswordWindow = new Func<bool>(GlobalMethods.ShowLockScreenPasswordWindow);
			// The trigger editor opens modally on the UI thread; no result value is returned to
			// the caller despite the member name.
			ClientMethods.ShowWindowToEditTriggerTimeWithResult = new Action<DorsaTor.Essential.Trigger>(GlobalMethods.ShowWindowToEditTriggerTime);
			ClientMethods.ShowChangePasswordWindow = new Action<LoggedUser>(GlobalMethods.ShowChangePasswordWindow);
			ClientMethods.Speak = new Action<string>(GlobalMethods.Speak);
			ClientMethods.SetStateIfDevicesWindowVisible = new Action<StateChangePacket>(GlobalMethods.SetStateIfDevicesWindowVisible);
			ClientMethods.AddDevIfDevicesWindowVisible = new Action<AppObject>(GlobalMethods.AddDevIfDevicesWindowVisible);
			ClientMethods.ActualiseDevicesIfDevicesWindowVisible = new Action<List<AppObject>>(GlobalMethods.ActualiseDevicesIfDevicesWindowVisible);
			ClientMethods.ActualiseLogsIfEventViewVisible = new Action<DeviceLog>(GlobalMethods.ActualiseLogsIfEventViewVisible);
			ClientMethods.ShowCardsIfCardsWindowVisible = new Action<List<Person>>(GlobalMethods.ShowCardsIfCardsWindowVisible);
			ClientMethods.DelDevIfDevicesWindowVisible = new Action<AppObject>(GlobalMethods.DelDevIfDevicesWindowVisible);
			ClientMethods.ShowPopup = new Action<DeviceElement, Canvas>(GlobalMethods.ShowPopup);
			ClientMethods.ShowScenarioPopup = new Action<IEnumerable<ActionTrigger>, Canvas>(GlobalMethods.ShowScenarioPopup);
			ClientMethods.ShowLegend = new Action<DeviceElement, Canvas>(GlobalMethods.ShowLegend);
			ClientMethods.RemoveFile = new Action<string>(GlobalMethods.RemoveFile);
			ClientMethods.ProportionsCheckingAsk = new Func<Proportions, Proportions, bool>(GlobalMethods.ProportionsCheckingAsk);
			ClientMethods.GetNewToolWindow = new Func<IToolWindow>(GlobalMethods.GetNewToolWindow);
			ClientMethods.GetAppObjectsTree = new Func<IAppObjectsTree>(GlobalMethods.GetNewAppObjectsTree);
			ClientMethods.StopSpeechReaderAndAlarmGong = new Action(GlobalMethods.StopSpeechReaderAndAlarmGong);
			ClientMethods.GetHiddenWindow = new Func<Window>(GlobalMethods.GetHiddenWindow);
			ClientMethods.CommitAlarms = new Action<List<ILogAdapter>>(GlobalMethods.CommitAlarms);
			ClientMethods.MuteAlarms = new Action<List<ILogAdapter>, bool>(GlobalMethods.MuteAlarms);
			ClientMethods.StopSleeper = new Action(GlobalMethods.StopSleeper);
			ClientMethods.StartConnectionRestorer = new Action(GlobalMethods.StartConnectionRestorer);
			ClientMethods.SetStateControlsIfDevicesWindowVisible = new Action<bool>(GlobalMethods.SetStateControlsIfDevicesWindowVisible);
			ClientMethods.ActivateWindowToDisplayControls = new Action(GlobalMethods.ActivateWindowToDisplayControls);
			ClientMethods.CheckServerReadOnlyMode = new Func<bool>(GlobalMethods.CheckServerReadOnlyMode);
			ClientMethods.SetCommandButtonVisibilityOnActiveWindow = new Action(GlobalMethods.SetCommandButtonVisibiityOnActiveWindow);
		}

		/// <summary>
		/// Sends a mute or unmute only for alarms whose IsAlarmMuted differs from the requested
		/// state. Example: three alarms, one already muted, state true gives two MuteAlarm(id,
		/// true) calls. The count still reaches 3, because it counts every alarm walked, not only
		/// those changed; an empty list prints nothing.
		/// </summary>
		public static void MuteAlarms(List<ILogAdapter> alarms, bool state)
		{
			int count = 0;
			if (alarms.Count > 0)
			{
				foreach (ILogAdapter logAdapter in alarms)
				{
					if (state && !logAdapter.IsAlarmMuted)
					{
						Visualization.Instance.MuteAlarm(logAdapter.Log.Id, true);
					}
					else if (!state && logAdapter.IsAlarmMuted)
					{
						Visualization.Instance.MuteAlarm(logAdapter.Log.Id, false);
					}
					count++;
				}
				Console.WriteLine("vvvvvvvvvvvvvvvvvvvvvv " + count.ToString());
			}
		}

		/// <summary>
		/// Creates and shows the modal window on the caller's thread, with no dispatcher hop, and
		/// returns its dialog result; focus is set on the password box before ShowDialog blocks.
		/// </summary>
		private static bool ShowLockScreenPasswordWindow()
		{
			LockScreenPasswordWindow lockWin = new LockScreenPasswordWindow();
			lockWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			lockWin.nTextBoxPassword.SetFocus();
			return lockWin.ShowDialog().Value;
		}

		/// <summary>
		/// Refreshes the command buttons of whichever of the two views is open, and of both when
		/// both are found.
		/// </summary>
		private static void SetCommandButtonVisibiityOnActiveWindow()
		{
			WindowToDisplayControls conOrWin = ObtainWindowOrControl<WindowToDisplayControls>();
			if (conOrWin != null)
			{
				conOrWin.RefreshCommandButtons();
			}
			ConfigPermission conOrWin2 = ObtainWindowOrControl<ConfigPermission>();
			if (conOrWin2 != null)
			{
				conOrWin2.RefreshCommandButtons();
			}
		}

		public static bool CheckServerReadOnlyMode()
		{
			bool ret = false;
			if (ClientSide.Instance.ServerInReadOnlyMode)
			{
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// Dispatcher.Invoke is synchronous, so a background caller waits here until the modal
		/// trigger time dialog has closed.
		/// </summary>
		private static void ShowWindowToEditTriggerTime(DorsaTor.Essential.Trigger t)
		{
			Application.Current.Dispatcher.Invoke(new Action(delegate ()
			{
				new Triggers.ClientPanelTimeControl(t).ShowDialog();
			}), Array.Empty<object>());
		}

		private static LoggedUser CurrentLoggedUser
		{
			get
			{
				return LoggedUser.Instance;
			}
		}

		/// <summary>
		/// Closes every window except the main, login, tool and screen preview windows. The windows
		/// are copied to an array first, so the loop walks a fixed list while windows close.
		/// </summary>
		private static void CloseOtherWindows()
		{
			Window[] array = Application.Current.Windows.OfType<Window>().ToArray<Window>();
			for (int i = 0; i < array.Length; i++)
			{
				Window window = array[i];
				if (!GlobalMethods.IsMainAppWindow(window))
				{
					// Windows of type NotClosingWindow are closed through DoClose rather than
					// Close.
					NotClosingWindow notClosingWindow = window as NotClosingWindow;
					if (notClosingWindow != null)
					{
						notClosingWindow.DoClose();
					}
					else
					{
						window.Close();
					}
				}
			}
		}

		private static bool IsMainAppWindow(Window window)
		{
			return window is MainWindow || window is LoginWindow || window is ToolWindow || window is ScreenPreviewWindow;
		}

		private static IMainWindow GetNewMainWindow(int screenNb, int monitorNb)
		{
			return new MainWindow(screenNb, monitorNb);
		}

		/// <summary>
		/// The login window is shown before DoAutoLogin runs, so the automatic login happens on a
		/// visible window.
		/// </summary>
		private static void AutoLogin(string user, string pass)
		{
			LoginWindow loginWin = new LoginWindow(false);
			loginWin.Show();
			loginWin.DoAutoLogin(user, pass);
		}

		private static void ShowEventWindow()
		{
			Application.Current.Dispatcher.Invoke(new Action(delegate ()
			{
				Show.ControlInWindow(new EventListWindow());
			}), Array.Empty<object>());
		}

		/// <summary>
		/// The current time string is passed as the message window title, with 0 as the timeout
		/// argument.
		/// </summary>
		private static void ShowMessageWindow(string text)
		{
			Application.Current.Dispatcher.Invoke(new Action(delegate ()
			{
				MessageWindow.Show(text, DateTime.Now.ToString(), 0);
			}), Array.Empty<object>());
		}

		/// <summary>
		/// With the default seconds of 0 this behaves exactly like ShowMessageWindow.
		/// </summary>
		private static void ShowMessageWindowTimeout(string text, int seconds = 0)
		{
			Application.Current.Dispatcher.Invoke(new Action(delegate ()
			{
				MessageWindow.Show(text, DateTime.Now.ToString(), seconds);
			}), Array.Empty<object>());
		}

		/// <summary>
		/// Unlike the other message methods this one is not marshalled to the dispatcher, so it
		/// must be called from the UI thread.
		/// </summary>
		private static MessageBoxResult ShowMessageWindowWithResult(string text, string title)
		{
			return MessageWindow.Show(text, title, MessageBoxButton.YesNo, 0);
		}

		private static bool ShowPasswordWindow()
		{
			PasswordWindow passWin = new PasswordWindow();
			passWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			passWin.nTextBoxPassword.SetFocus();
			return passWin.ShowDialog().Value;
		}

		/// <summary>
		/// ChangePasswordViewModel.InUse makes a second request a no-op while it is set. This
		/// method sets it but never clears it, so later calls are ignored until it is cleared.
		/// </summary>
		private static void ShowChangePasswordWindow(LoggedUser user)
		{
			Application.Current.Dispatcher.Invoke(new Action(delegate ()
			{
				if (!ChangePasswordViewModel.InUse)
				{
					ChangePasswordViewModel.InUse = true;
					ChangePasswordViewModel viewModel = new ChangePasswordViewModel(user);
					new ChangePassword
					{
						DataContext = viewModel
					}.Show();
				}
			}), Array.Empty<object>());
		}

		/// <summary>
		/// Blocks on the modal input window and pairs its DialogResult with the typed text.
		/// CommitAlarms and CommitDamage read both parts to decide whether to send anything.
		/// </summary>
		internal static InputWindowResult GetInputWindowResult(string title, string text, string output)
		{
			InputWindow win = new InputWindow(title, text, output);
			win.ShowDialog();
			return new InputWindowResult(win.DialogResult.Value, win.nTextBoxInput.Value);
		}

		private static void Speak(string text)
		{
			SpeechReader.Instance.AddToQueue(text);
		}

		private static void ActivateWindowToDisplayControls()
		{
			WindowToDisplayControls conOrWin = ObtainWindowOrControl<WindowToDisplayControls>();
			if (conOrWin != null)
			{
				conOrWin.Activate();
			}
		}

		/// <summary>
		/// When a controls window exists, only its CtrlCfg is used and the method returns there,
		/// even if that config is not a ConfigDevices. The standalone ConfigDevices search runs
		/// only when no controls window is open.
		/// </summary>
		public static void SetStateControlsIfDevicesWindowVisible(bool val)
		{
			WindowToDisplayControls conOrWin = ObtainWindowOrControl<WindowToDisplayControls>();
			if (conOrWin != null)
			{
				if (conOrWin.CtrlCfg is ConfigDevices)
				{
					ConfigDevices devsConfDevs = (ConfigDevices)conOrWin.CtrlCfg;
					if (devsConfDevs != null)
					{
						// The update is queued asynchronously at Normal priority. val true enables
						// the view-type combo (only if it is visible), hides the progress bar and
						// marks no validation error; val false shows the progress bar and disables
						// them.
						Tools.DispatcherBeginInvoke(delegate
						{
							if (devsConfDevs.nComboBoxViewType.Visibility == Visibility.Visible)
							{
								devsConfDevs.nComboBoxViewType.IsEnabled = val;
							}
							devsConfDevs.progresBar.Visibility = (val ? Visibility.Collapsed : Visibility.Visible);
							devsConfDevs.NoValidationError = val;
							devsConfDevs.SetStateControls(val);
						}, DispatcherPriority.Normal);
					}
				}
				return;
			}
			ConfigDevices devsDevs = ObtainWindowOrControl<ConfigDevices>();
			if (devsDevs != null)
			{
				Tools.DispatcherBeginInvoke(delegate
				{
					if (devsDevs.nComboBoxViewType.Visibility == Visibility.Visible)
					{
						devsDevs.nComboBoxViewType.IsEnabled = val;
					}
					devsDevs.progresBar.Visibility = (val ? Visibility.Collapsed : Visibility.Visible);
					devsDevs.NoValidationError = val;
					devsDevs.SetStateControls(val);
				}, DispatcherPriority.Normal);
			}
		}

		/// <summary>
		/// The next few methods forward a server update to the devices view only if one is open;
		/// otherwise the update is dropped.
		/// </summary>
		private static void SetStateIfDevicesWindowVisible(StateChangePacket stateChangePacket)
		{
			ConfigDevices conOrWin = ObtainWindowOrControl<ConfigDevices>();
			if (conOrWin != null)
			{
				conOrWin.SetState(stateChangePacket);
			}
		}

		private static void AddDevIfDevicesWindowVisible(AppObject ob)
		{
			ConfigDevices conOrWin = ObtainWindowOrControl<ConfigDevices>();
			if (conOrWin != null)
			{
				conOrWin.AddDev(ob);
			}
		}

		private static void ActualiseDevicesIfDevicesWindowVisible(List<AppObject> listOb)
		{
			ConfigDevices conOrWin = ObtainWindowOrControl<ConfigDevices>();
			if (conOrWin != null)
			{
				conOrWin.ActualiseDevices(listOb);
			}
		}

		private static void ActualiseLogsIfEventViewVisible(DeviceLog log)
		{
			// Uses the same pair of synchronous window-then-control lookups as the other
			// forwarders, then calls OnNewLog on the calling thread.
			EventView conOrWin = ObtainWindowOrControlBginInvoke<EventView>();
			if (conOrWin != null)
			{
				conOrWin.OnNewLog(log);
			}
		}

		/// <summary>
		/// Cards go to whichever card editor is the current DeviceConfiguration child; with any
		/// other child nothing happens.
		/// </summary>
		private static void ShowCardsIfCardsWindowVisible(List<Person> listPerson)
		{
			ConfigPermission conOrWin = ObtainWindowOrControl<ConfigPermission>();
			if (conOrWin != null)
			{
				if (conOrWin.DeviceConfiguration.Child is EditCardPropControl)
				{
					(conOrWin.DeviceConfiguration.Child as EditCardPropControl).ReadCardsFromServer(listPerson);
				}
				else if (conOrWin.DeviceConfiguration.Child is EditKaDeCardPropControl)
				{
					(conOrWin.DeviceConfiguration.Child as EditKaDeCardPropControl).ReadCardsFromServer(listPerson);
				}
			}
		}

		private static void DelDevIfDevicesWindowVisible(AppObject ob)
		{
			ConfigDevices conOrWin = ObtainWindowOrControl<ConfigDevices>();
			if (conOrWin != null)
			{
				conOrWin.DelDev(ob);
			}
		}

		/// <summary>
		/// Both lookups run synchronously on the UI thread through Dispatcher.Invoke. Open windows
		/// of type T are checked first, and the hosted-control search runs only when none is found.
		/// The result is null when neither exists, which callers treat as "view not open".
		/// </summary>
		private static T ObtainWindowOrControl<T>() where T : class
		{
			T conOrWin = default(T);
			Application.Current.Dispatcher.Invoke(new Action(delegate ()
			{
				GlobalMethods.SetWindow<T>(out conOrWin);
			}), Array.Empty<object>());
			if (conOrWin == null)
			{
				Application.Current.Dispatcher.Invoke(new Action(delegate ()
				{
					GlobalMethods.SetControl<T>(out conOrWin);
				}), Array.Empty<object>());
			}
			return conOrWin;
		}

		/// <summary>
		/// Performs the same two synchronous Dispatcher.Invoke lookups as ObtainWindowOrControl and
		/// returns the same result.
		/// </summary>
		private static T ObtainWindowOrControlBginInvoke<T>() where T : class
		{
			T conOrWin = default(T);
			Application.Current.Dispatcher.Invoke(new Action(delegate ()
			{
				GlobalMethods.SetWindow<T>(out conOrWin);
			}), Array.Empty<object>());
			if (conOrWin == null)
			{
				Application.Current.Dispatcher.Invoke(new Action(delegate ()
				{
					GlobalMethods.SetControl<T>(out conOrWin);
				}), Array.Empty<object>());
			}
			return conOrWin;
		}

		private static void SetWindow<T>(out T window)
		{
			// The first match in Application.Current.Windows order wins, or default(T) if no
			// window is of that type.
			window = Application.Current.Windows.OfType<T>().FirstOrDefault<T>();
		}

		/// <summary>
		/// The first WindowToDisplayControls, in Application.Current.Windows order, that yields a
		/// non-null control wins, then the configuration menus open in the main windows' monitor
		/// tabs. The out value is default(T) when none does.
		/// </summary>
		private static void SetControl<T>(out T control) where T : class
		{
			foreach (WindowToDisplayControls win in Application.Current.Windows.OfType<WindowToDisplayControls>())
			{
				control = win.TryGetControl<T>();
				if (control != null)
				{
					return;
				}
			}
			foreach (MainWindow mainWindow in Application.Current.Windows.OfType<MainWindow>())
			{
				// Each monitor tab whose content is a ConfigurationMenu is asked for a control of
				// type T; tabs holding other content are skipped.
				foreach (QUASAREN2_Controls.ConfigurationMenu menu in mainWindow.monitorsTabControl.MonitorTabItems.Select(tab => tab.MyContent).OfType<QUASAREN2_Controls.ConfigurationMenu>())
				{
					control = menu.GetControl(typeof(T)) as T;
					if (control != null)
					{
						return;
					}
				}
			}
			control = default(T);
		}

		/// <summary>
		/// True for exactly the ten Polon6000 types named here; any other AppObject type returns
		/// false.
		/// </summary>
		public static bool IsPolon6000Element(AppObject appObject)
		{
			return appObject is Polon6000BaseLinearElement || appObject is Polon6000LinearElement || appObject is Polon6000SimpleLinearElement || appObject is Polon6000 || appObject is Polon6000Input || appObject is Polon6000Output || appObject is Polon6000Zone || appObject is Polon6000CentralModule || appObject is Polon6000Line || appObject is Polon6000Node;
		}

		/// <summary>
		/// Returns null for null input or a non-Polon6000 object. A Polon6000 itself is re-fetched
		/// from ClientSide's current objects by its id.
		/// </summary>
		public static Polon6000 FindPolon6000(AppObject appObject)
		{
			Polon6000 result;
			if (appObject == null || !GlobalMethods.IsPolon6000Element(appObject))
			{
				result = null;
			}
			else
			{
				if (appObject is Polon6000)
				{
					result = (Polon6000)ClientSide.Instance.GetCurrentAppObject(appObject.Id);
				}
				else
				{
					SystemElem systemElem;
					// Walks up the tree by ParentId in CurrentAppObjects. It stops on a Polon6000,
					// on a Polon, or when a parent is missing. Example: Input → Line → Polon6000
					// takes two steps and returns that panel, while a chain ending at a Polon or a
					// missing parent returns null.
					do
					{
						systemElem = (SystemElem)appObject;
						appObject = ClientSide.Instance.CurrentAppObjects.Where((AppObject x) => x.Id == systemElem.ParentId).FirstOrDefault<AppObject>();
					}
					while (!(appObject is Polon) && appObject != null && !(appObject is Polon6000));
					if (appObject is Polon6000)
					{
						result = (Polon6000)appObject;
					}
					else
					{
						result = null;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Collects every descendant depth-first. Each child is followed immediately by its own
		/// subtree. Example: A has children B and C, and B has child D; the result is B, D, C. The
		/// same object list is passed down so every level searches one snapshot, by default
		/// ClientSide.Instance.CurrentAppObjects.
		/// </summary>
		public static List<AppObject> FindAllChildren(AppObject appObject, List<AppObject> objects = null)
		{
			List<AppObject> objectList;
			if (objects == null)
			{
				objectList = ClientSide.Instance.CurrentAppObjects;
			}
			else
			{
				objectList = objects;
			}
			List<AppObject> children = new List<AppObject>();
			// Only SystemElem objects carry a ParentId, so other object types never appear as
			// children.
			SystemElem[] array = (from x in objectList.OfType<SystemElem>()
			where x.ParentId == appObject.Id
			select x).ToList<SystemElem>().ToArray();
			for (int i = 0; i < array.Length; i++)
			{
				SystemElem child = array[i];
				children.Add(child);
				List<AppObject> descendants = GlobalMethods.FindAllChildren(child, objectList);
				if (descendants.Any<AppObject>())
				{
					children.AddRange(descendants);
				}
			}
			return children;
		}

		/// <summary>
		/// GetPopup opens the popup immediately; buttons are added to its already-open panel
		/// afterwards, and width accumulates 150 per button for the final panel width.
		/// </summary>
		private static void ShowPopup(DeviceElement element, Canvas canvas)
		{
			StackPanel stackPanel = GlobalMethods.GetStackPanelForPopup();
			double width = 0.0;
			Popup pop = GlobalMethods.GetPopup(canvas, stackPanel);
			AppObject ao = element._AppObject;
			bool isConnected = ao.IsConnected;
			// Stentofon objects count as connected only if the logged user has a nonzero station
			// id; a VAlertLine additionally needs ValarmStarted active.
			if (ao is Common.Stentofon || ao is StentofonStation)
			{
				isConnected &= (GlobalMethods.CurrentLoggedUser.StentofonStationId != 0L);
			}
			if (ao is VAlertLine)
			{
				isConnected &= ao.HasActive(State.ValarmStarted);
			}
			foreach (OrderKind orderKind in element.OrderKinds)
			{
				// Order kinds for which ObtainOrder returns null get no button.
				Order order = element.ObtainOrder(orderKind);
				if (order != null)
				{
					Button button = GlobalMethods.GetButtonForPopup(order.ToString(), delegate (object s, RoutedEventArgs e)
					{
						GlobalMethods.OrderClicked(order, element);
						pop.IsOpen = false;
					}, ref width, isConnected);
					if (element._AppObject != null)
					{
						// For IAscomElement devices a button is enabled only while the state
						// mapped from its order kind is active. Example: a Reset button stays
						// disabled until ValarmStarted is active.
						IAscomElement ascomElem = element._AppObject as IAscomElement;
						if (ascomElem != null)
						{
							State state = GlobalMethods.GetStateByOrderKind(orderKind);
							bool hasActiveState = ascomElem.HasActive(state);
							if (button != null)
							{
								button.IsEnabled = (isConnected && hasActiveState);
							}
						}
					}
					stackPanel.Children.Add(button);
				}
			}
			if (element.ShowEvents)
			{
				// The events button is always enabled and, unlike the order buttons, leaves the
				// popup open after the click.
				Button eventButton = GlobalMethods.GetButtonForPopup(dictionary.Instance["Events"], delegate (object s, RoutedEventArgs e)
				{
					GlobalMethods.ShowEventsClicked(element._AppObject.Id);
				}, ref width, true);
				stackPanel.Children.Add(eventButton);
			}
			stackPanel.Width = width;
			// Example: three orders plus events give 600 width; RescaleStackPanel shrinks the row
			// only if that exceeds the screen's work area.
			GlobalMethods.RescaleStackPanel(stackPanel);
		}

		/// <summary>
		/// Maps an order kind to the state that must be active for its popup button to be enabled.
		/// Unlisted kinds map to State.None.
		/// </summary>
		private static State GetStateByOrderKind(OrderKind kind)
		{
			State state;
			switch (kind)
			{
				case OrderKind.Reset:
					state = State.ValarmStarted;
					break;
				case OrderKind.V_Disconnect_Controller:
					state = State.V_Disconnect_Controller;
					break;
				case OrderKind.V_Connect_Controller:
					state = State.V_Connect_Controller;
					break;
				case OrderKind.V_Disconnect_InternetConnection:
					state = State.V_Disconnect_InternetConnection;
					break;
				case OrderKind.V_Connect_InternetConnection:
					state = State.V_Connect_InternetConnection;
					break;
				case OrderKind.Alarm:
					state = State.Activated;
					break;
				case OrderKind.MaintenanceButton:
					state = State.Choice;
					break;
				case OrderKind.OpenInput:
					state = State.Prelarm;
					break;
				case OrderKind.GomiSetActive:
					state = State.B_ClosedInput;
					break;
				default:
					state = State.None;
					break;
			}
			return state;
		}

		/// <summary>
		/// One always-enabled button per trigger; a click sends ExecuteScenario with the trigger id
		/// and closes the popup.
		/// </summary>
		private static void ShowScenarioPopup(IEnumerable<ActionTrigger> triggers, Canvas canvas)
		{
			StackPanel stackPanel = GlobalMethods.GetStackPanelForPopup();
			double width = 0.0;
			Popup pop = GlobalMethods.GetPopup(canvas, stackPanel);
			foreach (ActionTrigger trigger in triggers)
			{
				Button button = GlobalMethods.GetButtonForPopup(trigger.Name, delegate (object s, RoutedEventArgs e)
				{
					GlobalMethods.ActionTriggerClicked(trigger);
					pop.IsOpen = false;
				}, ref width, true);
				stackPanel.Children.Add(button);
			}
			stackPanel.Width = width;
			GlobalMethods.RescaleStackPanel(stackPanel);
		}

		/// <summary>
		/// The tooltip follows the mouse at an offset of 10 right and 20 down.
		/// </summary>
		private static ToolTip GetToolTip(string text)
		{
			return new ToolTip
			{
				Placement = PlacementMode.Mouse,
				HorizontalOffset = 10.0,
				VerticalOffset = 20.0,
				Content = new TextBlock
				{
					Text = text
				}
			};
		}

		/// <summary>
		/// Builds a legend popup with at most 450 width: the device's location text, a line type
		/// for addressed lines, trouble details, the current states, then a scrollable list of
		/// every possible state combination with its icon.
		/// </summary>
		private static void ShowLegend(DeviceElement element, Canvas canvas)
		{
			StackPanel stackPanel = new StackPanel
			{
				Background = Brushes.White,
				Opacity = 0.9
			};
			RenderOptions.SetBitmapScalingMode(stackPanel, BitmapScalingMode.HighQuality);
			TextBlock titleTextBlock = new TextBlock
			{
				FontSize = 20.0,
				FontWeight = FontWeights.Bold,
				Padding = new Thickness(5.0),
				TextWrapping = TextWrapping.Wrap
			};
			TextBlock stateTextBlock = new TextBlock
			{
				FontSize = 16.0,
				FontWeight = FontWeights.Bold,
				Padding = new Thickness(5.0),
				TextWrapping = TextWrapping.Wrap
			};
			TextBlock lineTypeTextBlock = new TextBlock
			{
				FontSize = 20.0,
				FontWeight = FontWeights.Bold,
				Padding = new Thickness(5.0),
				TextWrapping = TextWrapping.Wrap
			};
			// The popup opens here while the panel is still empty; content is added below.
			GlobalMethods.GetPopup(canvas, stackPanel).MaxWidth = 450.0;
			if (element._AppObject != null)
			{
				AppObject ApplicationObjectInTree = element._AppObject;
				List<AppObject> appObjects = ClientSide.Instance.CurrentAppObjects;
				bool notFound = true;
				if (appObjects != null)
				{
					// The object is looked up again by id in the current list; when it is absent,
					// only its name is shown as the title. When the current list is null, the
					// popup stays empty.
					AppObject appObj = appObjects.Where((AppObject xx) => xx.Id == element._AppObject.Id).FirstOrDefault<AppObject>();
					if (appObj != null)
					{
						notFound = false;
						string deviceRecurrency = Tools.getDeviceRecurency(appObj, appObjects);
						titleTextBlock.Text = deviceRecurrency;
						stackPanel.Children.Add(titleTextBlock);
						stackPanel.Children.Add(new Separator());
						if (appObj is Polon6000AddressedLine)
						{
							lineTypeTextBlock.Text = ((Polon6000AddressedLine)appObj).AddressedLineTypeText;
							stackPanel.Children.Add(lineTypeTextBlock);
							stackPanel.Children.Add(new Separator());
						}
						GlobalMethods.AddTroubleDetailToLegend(element, stackPanel);
						// The current state text comes from the element's own object, while the
						// sample states are built from the looked-up copy.
						string deviceState = dictionary.Instance["State"] + ": " + ApplicationObjectInTree.GetStringStates();
						stateTextBlock.Text = deviceState;
						stateTextBlock.ToolTip = GlobalMethods.GetToolTip(deviceState);
						stackPanel.Children.Add(stateTextBlock);
						List<AppObject> states = GlobalMethods.CreateStateForLegend(appObj);
						// More than 12 sample states switch the separator margin to -5, packing
						// rows tighter; otherwise rows get a 10 margin.
						int sepMarg = (states.Count > 12) ? (-5) : 10;
						stackPanel.Children.Add(new Separator());
						StackPanel panel = new StackPanel
						{
							Background = Brushes.White,
							Opacity = 0.9
						};
						foreach (AppObject state in states)
						{
							VisualElement iDE = VisualElementTools.NewDeviceIcoElement(state);
							iDE.WPFElement = new ImageDeviceControl(true)
							{
								Height = 48.0,
								Width = 48.0,
								DataContext = iDE
							};
							// A sample icon reuses the hovered element's image path and folder so
							// it draws with the same pictures, and gets an empty background image
							// when it has none before its bitmaps are loaded.
							if (iDE is ImageDeviceElement)
							{
								if (element is ImageDeviceElement)
								{
									(iDE as ImageDeviceElement).ImagePath = (element as ImageDeviceElement).ImagePath;
									(iDE as ImageDeviceElement).ImageFolder = (element as ImageDeviceElement).ImageFolder;
								}
								if ((iDE as ImageDeviceElement).ImageBackground == null)
								{
									(iDE as ImageDeviceElement).ImageBackground = new System.Windows.Controls.Image();
								}
							}
							if (iDE is ImageDeviceElement)
							{
								(iDE as ImageDeviceElement).LoadBitmaps();
							}
							iDE.Redraw();
							TextBlock txt = new TextBlock
							{
								Padding = new Thickness(5.0, 0.0, 5.0, 0.0),
								VerticalAlignment = VerticalAlignment.Center
							};
							txt.Text = dictionary.Instance["State"] + ": " + state.GetStringStates();
							txt.ToolTip = GlobalMethods.GetToolTip(txt.Text);
							Separator sep = new Separator
							{
								Margin = new Thickness((double)sepMarg)
							};
							panel.Children.Add(sep);
							DockPanel dock = new DockPanel
							{
								LastChildFill = true
							};
							dock.Children.Add(iDE.WPFElement);
							DockPanel.SetDock(iDE.WPFElement, Dock.Right);
							dock.Children.Add(txt);
							dock.Margin = new Thickness(5.0, 0.0, 5.0, 0.0);
							panel.Children.Add(dock);
						}
						// Samples scroll within a fixed height of 400.
						ScrollViewer scroll = new ScrollViewer();
						scroll.CanContentScroll = true;
						scroll.Height = 400.0;
						scroll.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
						scroll.Content = panel;
						stackPanel.Children.Add(scroll);
					}
					if (notFound)
					{
						titleTextBlock.Text = element._AppObject.Name;
						stackPanel.Children.Add(titleTextBlock);
						stackPanel.Children.Add(new Separator());
					}
				}
			}
		}

		/// <summary>
		/// Adds a trouble line only for connected devices that implement IDeviceTrouble, and skips
		/// it when the description is an empty string.
		/// </summary>
		private static void AddTroubleDetailToLegend(DeviceElement element, StackPanel stackPanel)
		{
			IDeviceTrouble Trouble = element._AppObject as IDeviceTrouble;
			if (Trouble != null && element._AppObject.IsConnected)
			{
				TextBlock deviceState = new TextBlock
				{
					FontSize = 10.0,
					FontWeight = FontWeights.Bold,
					Padding = new Thickness(5.0),
					TextWrapping = TextWrapping.Wrap
				};
				deviceState.Text = GlobalMethods.getTroubleDescription(Trouble);
				if (deviceState.Text != "")
				{
					stackPanel.Children.Add(deviceState);
					stackPanel.Children.Add(new Separator());
				}
			}
		}

		private static string getTroubleDescription(IDeviceTrouble device)
		{
			return device.troubleCahe.display();
		}

		/// <summary>
		/// Produces one stateless clone per entry of GetPossiblePairState, with each state in that
		/// entry set to 1. Example: [[A],[A,B]] gives two clones, the second with both A and B set.
		/// A null clone is skipped.
		/// </summary>
		private static List<AppObject> CreateStateForLegend(AppObject ob)
		{
			AppObject statelessCopy = GlobalMethods.CloneAppObjectWithoutState(ob);
			List<AppObject> list = new List<AppObject>();
			foreach (List<State> pstates in statelessCopy.GetPossiblePairState())
			{
				AppObject clone = Cloner.CloneBinary<AppObject>(statelessCopy);
				if (clone != null)
				{
					foreach (State state in pstates)
					{
						clone.States[state] = 1;
					}
					list.Add(clone);
				}
			}
			return list;
		}

		/// <summary>
		/// States are cleared on the clone so each legend sample starts from no active state.
		/// </summary>
		private static AppObject CloneAppObjectWithoutState(AppObject ob)
		{
			AppObject item = Cloner.CloneBinary<AppObject>(ob);
			item.States.Clear();
			return item;
		}

		/// <summary>
		/// The 65 height matches the button height used in GetButtonForPopup.
		/// </summary>
		private static StackPanel GetStackPanelForPopup()
		{
			return new StackPanel
			{
				Orientation = System.Windows.Controls.Orientation.Horizontal,
				Height = 65.0,
				Background = new SolidColorBrush(System.Windows.Media.Colors.Blue)
			};
		}

		/// <summary>
		/// StaysOpen false closes the popup when the user clicks outside it; it is placed at the
		/// mouse point on the given canvas.
		/// </summary>
		private static Popup GetPopup(Canvas canvas, StackPanel stackPanel)
		{
			return new Popup
			{
				AllowsTransparency = true,
				Child = stackPanel,
				StaysOpen = false,
				Placement = PlacementMode.MousePoint,
				PlacementTarget = canvas,
				IsOpen = true
			};
		}

		/// <summary>
		/// Each button is 150 wide. totalWidth collects the total so the caller can size the panel.
		/// </summary>
		private static Button GetButtonForPopup(string name, RoutedEventHandler handler, ref double totalWidth, bool isEnabled = true)
		{
			Button btn = new Button();
			btn.IsEnabled = isEnabled;
			btn.Margin = new Thickness(0.0);
			btn.Padding = new Thickness(0.0);
			btn.Height = 65.0;
			btn.Width = 150.0;
			totalWidth += btn.Width;
			btn.Content = new TextBlock
			{
				Text = name,
				TextWrapping = TextWrapping.Wrap
			};
			btn.Click += handler;
			return btn;
		}

		/// <summary>
		/// Scales only horizontally, and only when the row is wider than the work area. Example: 8
		/// buttons give 1200 on a 1000-wide work area, so the factor is 1000/1200 ≈ 0.83. A zero
		/// width is left unscaled.
		/// </summary>
		private static void RescaleStackPanel(StackPanel stackPanel)
		{
			double cWidth = stackPanel.Width;
			if (cWidth > 0.0)
			{
				if (cWidth > SystemParameters.WorkArea.Width)
				{
					double factorScale = SystemParameters.WorkArea.Width / cWidth;
					stackPanel.LayoutTransform = new ScaleTransform(factorScale, 1.0);
				}
			}
		}

		/// <summary>
		/// The order is sent only when the element's password check passes.
		/// </summary>
		private static void OrderClicked(Order order, DeviceElement activeElement)
		{
			if (activeElement.CheckPassword())
			{
				GlobalMethods.DoOrder(order, new AppObject[]
				{
					activeElement._AppObject
				});
			}
		}

		/// <summary>
		/// The order is prepared once for the whole set, then one DeviceOrder packet per object is
		/// sent at priority; nothing is sent if preparation fails.
		/// </summary>
		internal static void DoOrder(Order order, IEnumerable<AppObject> appObjects)
		{
			if (GlobalMethods.PrepareOrder(order, appObjects))
			{
				foreach (AppObject ao in appObjects)
				{
					ClientSide.Instance.Send(MessageType.DeviceOrder, new OrderPacket(order, ao.Id), PriorityQueue.Priority);
				}
			}
		}

		/// <summary>
		/// An order whose kind has a dialog is sent only once its dialog completes it; any other
		/// order is sent as it is.
		/// </summary>
		private static bool PrepareOrder(Order order, IEnumerable<AppObject> appObjects)
		{
			CommandWindow window = CommandWindow.ObtainWindow(order, appObjects);
			return window == null || window.Handle();
		}

		private static void ShowEventsClicked(long id)
		{
			// Opens a modal event view with the stored logs of that object id.
			Show.DialogWindow(new EventView(AppObjectLogsStore.Instance.getLogs(id), id));
		}

		private static void ActionTriggerClicked(ActionTrigger trigger)
		{
			ClientSide.Instance.Send(MessageType.ExecuteScenario, trigger.Id, PriorityQueue.Priority);
		}

		/// <summary>
		/// Commits damages whose device id is among the given objects. When the user must comment,
		/// cancelling or leaving the comment empty aborts the whole commit. The same comment is
		/// sent with every damage.
		/// </summary>
		private static void CommitDamage(IEnumerable<AppObject> appObjects)
		{
			IEnumerable<long> appObjectsIds = from y in appObjects
			select y.Id;
			List<Damage> damages = (from x in Visualization.Instance.DamageList
			where appObjectsIds.Contains<long>(x.DevId)
			select x).ToList<Damage>();
			if (damages.Count > 0)
			{
				string output = string.Empty;
				if (GlobalMethods.CurrentLoggedUser.HasToCommentAlarm)
				{
					InputWindowResult result = GlobalMethods.GetInputWindowResult(dictionary.Instance["Write comment to damage"] + " (" + dictionary.Instance["Max256Chars"] + ")", dictionary.Instance["Comment"], output);
					output = result.Output;
					if (!result.DialogResult || string.IsNullOrEmpty(output))
					{
						return;
					}
				}
				foreach (DeviceLog damage in damages)
				{
					ClientSide.Instance.Send(MessageType.DamageCommit, new LogCommitPacket(damage, output), PriorityQueue.Priority);
				}
			}
		}

		/// <summary>
		/// A failed delete is logged to file and not rethrown; a missing file is ignored.
		/// </summary>
		internal static void RemoveFile(string filePath)
		{
			if (File.Exists(filePath))
			{
				try
				{
					File.Delete(filePath);
				}
				catch (Exception e)
				{
					LogsTools.AddLogToFile(string.Format("File not removed: Error occured {0}", e));
				}
			}
		}

		/// <summary>
		/// Equal proportions are accepted without asking. Otherwise the user sees a Yes/No window
		/// whose title shows the old and new values, and only Yes returns true.
		/// </summary>
		internal static bool ProportionsCheckingAsk(Proportions p1, Proportions p2)
		{
			bool result;
			if (p1.Equals(p2))
			{
				result = true;
			}
			else
			{
				string info = string.Format("{0}: {1} -> {2}", dictionary.Instance["ProportionsChange"], p1, p2);
				result = (GlobalMethods.ShowMessageWindowWithResult(dictionary.Instance["ProportionsChangeWarning"], info) == MessageBoxResult.Yes);
			}
			return result;
		}

		private static IToolWindow GetNewToolWindow()
		{
			return new ToolWindow();
		}

		private static IAppObjectsTree GetNewAppObjectsTree()
		{
			return new NAppObjectsTree();
		}

		private static void StopSpeechReaderAndAlarmGong()
		{
			SpeechReader.Instance.StopReading();
		}

		private static Window GetHiddenWindow()
		{
			return BaseClientApp.HiddenWindow;
		}

		private static void StopSleeper()
		{
			SleeperRun.Instance.Stop();
		}

		private static void StartConnectionRestorer()
		{
			ConnectionRestorer.Instance.Start();
		}

		/// <summary>
		/// An empty list sends nothing. When a comment is required, cancel or an empty comment
		/// aborts every commit; otherwise one LogCommit packet per alarm is sent with the shared
		/// comment. The 256 limit appears only in the prompt text.
		/// </summary>
		internal static void CommitAlarms(List<ILogAdapter> alarmList)
		{
			if (alarmList.Count > 0)
			{
				string output = string.Empty;
				if (GlobalMethods.CurrentLoggedUser.HasToCommentAlarm)
				{
					InputWindowResult result = GlobalMethods.GetInputWindowResult(dictionary.Instance["Write comment to alarm"] + " (" + dictionary.Instance["Max256Chars"] + ")", dictionary.Instance["Comment"], output);
					output = result.Output;
					if (!result.DialogResult || string.IsNullOrEmpty(output))
					{
						return;
					}
				}
				foreach (ILogAdapter alarm in alarmList)
				{
					ClientSide.Instance.Send(MessageType.LogCommit, new LogCommitPacket(alarm.Log as DeviceLog, output), PriorityQueue.Priority);
				}
			}
		}

		/// <summary>
		/// Keeps only IPermission objects. Admins get all of them, a User gets those whose id is in
		/// the group device ids fetched for the user, and any other user type gets an empty list.
		/// </summary>
		internal static List<AppObject> ObtainPermissionDevices(List<AppObject> list)
		{
			List<AppObject> permittedDevices = (from x in list
			where x is IPermission
			select x).ToList<AppObject>();
			List<AppObject> result;
			if (GlobalMethods.CurrentLoggedUser.Type == UserType.Admin)
			{
				result = permittedDevices;
			}
			else if (GlobalMethods.CurrentLoggedUser.Type == UserType.User)
			{
				List<long> groupDevicesIds = MessagesSender.Instance.GetGroupDevicesIds(GlobalMethods.CurrentLoggedUser.Id);
				result = (from x in permittedDevices
				where groupDevicesIds.Contains(x.Id)
				select x).ToList<AppObject>();
			}
			else
			{
				result = new List<AppObject>();
			}
			return result;
		}
	}
}
