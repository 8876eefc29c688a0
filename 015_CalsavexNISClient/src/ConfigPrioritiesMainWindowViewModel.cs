namespace Calsavex.NIS.Client
{
	using System.Collections.Generic;
	using System.Linq;
	using Logs.Enum;
	using Calsavex.NIS.Common;
	using Calsavex.NIS.Common.ClientSide;
	using Translation;

	/// <summary>
	/// Main window view model.
	/// </summary>
	public class ConfigPrioritiesMainWindowViewModel : ViewModelWithValidation<ConfigDevicePrioritiesViewModel>
	{
		/// <summary>
		/// The selected device.
		/// </summary>
		private ConfigDevicePrioritiesViewModel selectedDevice;

		/// <summary>
		/// Gets or sets the selected device.
		/// </summary>
		/// <value>The selected device.</value>
		public ConfigDevicePrioritiesViewModel SelectedDevice
		{
			get
			{
				return this.selectedDevice;
			}

			set
			{
				// A null value is ignored, so the current selection stays in place.
				if (value != null)
				{
					this.SetProperty(ref this.selectedDevice, value, "SelectedDevice");
				}
			}
		}

		/// <summary>
		/// The AppObjects
		/// </summary>
		public List<AppObject> appObjects = new List<AppObject>();

		/// <summary>
		/// The ElementPriorities
		/// </summary>
		public List<ElementPriority> LAppObjectsPriorities = new List<ElementPriority>();

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigPrioritiesMainWindowViewModel" /> class.
		/// </summary>
		/// <param name="objs">The objs.</param>
		/// <param name="priorities">The priorities.</param>
		/// <param name="dev">The dev.</param>
		public ConfigPrioritiesMainWindowViewModel(List<AppObject> objs, List<ElementPriority> priorities, AppObject dev)
		{
			this.appObjects = objs;
			this.LAppObjectsPriorities = priorities;
			this.SelectDevice(dev);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigPrioritiesMainWindowViewModel" /> class.
		/// </summary>
		/// <param name="objs">The objs.</param>
		/// <param name="priorities">The priorities.</param>
		public ConfigPrioritiesMainWindowViewModel(List<AppObject> objs, List<ElementPriority> priorities)
		{
			this.appObjects = objs;
			this.LAppObjectsPriorities = priorities;
		}

		/// <summary>
		/// Add or update the priority of the device
		/// </summary>
		/// <param name="obj">The AppObject</param>
		/// <param name="ep">The ElementPriority</param>
		public void AddOrUpdatePriorityView(AppObject obj, ElementPriority ep)
		{
			// Each device id maps to at most one view model; an existing one is reinitialised
			// instead of duplicated.
			if (!(this.Items.FirstOrDefault(x => x.SelectedDeviceId == obj.Id) is ConfigDevicePrioritiesViewModel device))
			{
				this.AddItem(new ConfigDevicePrioritiesViewModel(ep, obj));
			}
			else
			{
				if (this.Items != null)
				{
					ConfigDevicePrioritiesViewModel d = this.Items.Where(x => x.SelectedDeviceId == obj.Id).FirstOrDefault();
					if (!(d is null))
					{
						d.InitViewModel(ep, obj);
					}
				}
			}
		}

		/// <summary>
		/// Selects the device.
		/// </summary>
		/// <param name="obj">The AppObject.</param>
		public void SelectDevice(AppObject obj)
		{
			if (this.Items == null)
			{
				this.Items = new List<ConfigDevicePrioritiesViewModel>();
			}

			// Stored priorities are loaded only on first use, while the list is still empty.
			if (this.Items.Count == 0)
			{
				this.LoadItems();
			}

			// A device with no stored priority gets a new default one built with the client's
			// alert voice.
			if (obj != null && this.Items.FirstOrDefault(x => x.SelectedDeviceId == obj.Id) is null)
			{
				this.AddOrUpdatePriorityView(obj, new ElementPriority(obj.Id, ClientSide.Instance.AlertVoice));
			}

			// A null device selects the first item; with an empty list this yields null, which the
			// setter ignores.
			this.SelectedDevice = obj == null ? this.Items.FirstOrDefault() : this.Items.FirstOrDefault(x => x.SelectedDeviceId == obj.Id);
		}

		/// <summary>
		/// Loads the objs.
		/// </summary>
		private void LoadItems()
		{
			if (this.Items == null)
			{
				this.Items = new List<ConfigDevicePrioritiesViewModel>();
			}

			if (this.LAppObjectsPriorities != null && this.LAppObjectsPriorities.Count > 0)
			{
				foreach (ElementPriority ep in this.LAppObjectsPriorities)
				{
					AppObject obj = this.appObjects.Where(x => x.Id == ep.ElementID).FirstOrDefault();
					// Priorities whose element is not among the known objects are skipped.
					if (!(obj is null))
					{
						this.AddOrUpdatePriorityView(obj, ep);
					}
				}
			}
		}

		/// <summary>
		/// On save click.
		/// </summary>
		public void OnSave()
		{
			List<ElementPriority> elPriorities = new List<ElementPriority>();
			if (this.Items != null)
			{
				foreach (ConfigDevicePrioritiesViewModel item in this.Items)
				{
					// Items whose Prepare returns false are left out of the save.
					if (item.Prepare())
					{
						elPriorities.Add(item.SelectedElementPriority);
					}
				}

				// Action triggers are synced only after the priorities are saved; on failure the
				// message is shown and the triggers are left untouched.
				if (!MessagesSender.Instance.SaveAppObjPriorites(elPriorities))
				{
					MessageWindow.Show(dictionary.Instance["buttonSave_Click: Error occurred"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
					return;
				}
				else
				{
					List<ActionTrigger> ats = MessagesSender.Instance.GetActionTriggers();
					if (ats != null)
					{
						foreach (ActionTrigger at in ats)
						{
							if (at.Commands != null)
							{
								foreach (AddProgramAlarmReaction programAlarmReaction in
									at.Commands.OfType<AddProgramAlarmReaction>())
								{
									// Reaction priorities come from the priorities just
									// saved, and only a device with an E_24HOUR_COMMAND
									// entry changes its reaction; other reactions keep their
									// priority.
									foreach (ElementPriority loadedEp in elPriorities)
									{
										if (loadedEp.ElementID == programAlarmReaction.AppObj.Id)
										{
											LogPriority lp = loadedEp.ElementPriorities.FirstOrDefault(x => x.Ltype == LogType.E_24HOUR_COMMAND);
											if (lp != null && programAlarmReaction.Priority != lp.Priority)
											{
												programAlarmReaction.Priority = lp.Priority;
											}
										}
									}
								}
							}
						}

						// All fetched triggers are written back in one call, whether or not any
						// reaction changed.
						MessagesSender.Instance.SaveActionTriggers(ats);
					}
				}
			}
		}

		/// <summary>
		/// On refresh click.
		/// </summary>
		public void OnRefresh()
		{
			if (this.Items != null)
			{
				this.RemoveAll();
				this.SelectedDevice = null;
			}
		}
	}
}
