/*
 * A single application object for any item under a SAIK device (keys, containers, boxes, doors,
 * tubes, tags), holding the fields and permission lists copied from a SaikJsonKeyItem.
 * FillPermissions maps the JSON onto properties, IsTheSame identifies an item by KeyId and
 * KeyType, and SetElementState turns a polled KeyState into the kernel's on and notOn states.
 * DoCommand walks up the ParentId chain to the owning SaikServer and sends release or unlock
 * orders through it. MakeJsonKeyElement builds the JSON form back from the scalar fields.
 */
using System;
using System.Collections.Generic;
using Seldelor.Utilities.Bindable;
using Logs.Enum;
using Utilities;
using IntegrationsCommunication.REST.Saik.JsonDto;
using Translation;

namespace Calsavex.NIS.Common.Saik
{
	[Serializable]
	public class SaikDeviceChild :
		SystemElem, ISaikDeviceChild, ISaikElement, IHasChildrenToChangeParentId
	{
		public int AssignedSlot { get; set; }

		public int DeviceId { get; set; }

		public string HWCode { get; set; }

		public string ExternalKeyId { get; set; }

		public int KeyId { get; set; }

		public long KeyType { get; set; }

		public string Pin { get; set; }

		public bool SupervisedCollect { get; set; }

		/// <summary>
		/// Both permission lists are excluded from XML serialization, so after loading they stay
		/// null until FillPermissions or CopyPropertiesFromAnother sets them.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore] public
			List<SaikPermissionKeyEmployee> AssignedEmployess { get; set; }

		[System.Xml.Serialization.XmlIgnore] public
			List<SaikPermissionTimezone> AssignedTimezones { get; set; }

		public SaikDeviceChild()
		{
		}

		public SaikDeviceChild(string name, long parentId, SaikJsonKeyItem devItem
		) : base(name, parentId) => FillPermissions(devItem);

		public void FillPermissions(SaikJsonKeyItem key)
		{
			// A null key leaves every property as it was.
			if (key != null)
			{
				AssignedSlot = key.AssignedSlot;
				DeviceId = key.DeviceId;
				HWCode = key.HwCode;
				ExternalKeyId = key.ExternallKeyId;
				KeyId = key.KeyId;
				KeyType = key.KeyType;
				Pin = key.Pin;
				SupervisedCollect = key.supervised_collect;
				DeviceElementInformation = key.FullDesc;
				// A list is rebuilt only when the JSON supplies one; a null JSON list keeps the
				// previous contents. Clear reuses the existing instance, and
				// CopyPropertiesFromAnother shares list references, so any object that copied from
				// this one sees the same cleared list.
				if (key.AssignedEmployees != null)
				{
					if (AssignedEmployess == null)
						AssignedEmployess = new List<SaikPermissionKeyEmployee>();
					else
						AssignedEmployess.Clear();

					foreach (var item in key.AssignedEmployees)
					{
						var empPermission = new SaikPermissionKeyEmployee();
						empPermission.Id = item.assign_id;
						empPermission.EmployeeId = item.EemployeeId;
						empPermission.EmployeeExtId = item.ExternallEmployeeId;
						// A missing or unparseable valid_until becomes DateTime.MinValue (year 1),
						// and valid_from below is handled the same way.
						if (!DateTime.TryParse(item.valid_until, out var ed))
						{
							ed = new DateTime();
						}

						empPermission.EndDate = ed;
						if (!DateTime.TryParse(item.valid_from
							    , out var sd))
						{
							sd = new DateTime();
						}

						empPermission.StartDate = sd;
						empPermission.TableId = item.TableId;
						empPermission.GroupId = item.GroupId;
						empPermission.ExternallGroupId = item.ExternallGroupId;
						AssignedEmployess.Add(empPermission);
					}
				}

				if (key.AssignedTimezones != null)
				{
					if (AssignedTimezones == null)
						AssignedTimezones = new List<SaikPermissionTimezone>();
					else
						AssignedTimezones.Clear();

					foreach (var item in key.AssignedTimezones)
					{
						var timePermission = new SaikPermissionTimezone();
						timePermission.Id = item.assign_id;
						timePermission.TimezoneId = item.timezone_id;
						if (!DateTime.TryParse(item.valid_until, out var ed))
						{
							ed = new DateTime();
						}

						timePermission.EndDate = ed;
						if (!DateTime.TryParse(item.valid_from
							    , out var sd))
						{
							sd = new DateTime();
						}

						timePermission.StartDate = sd;
						timePermission.TableId = item.TableId;
						AssignedTimezones.Add(timePermission);
					}
				}
			}
		}

		public override bool IsTheSame(AppObject objectToCompare)
		{
			// Two children with the same KeyId and KeyType count as the same item even if their
			// DeviceId or name differ.
			if (objectToCompare is SaikDeviceChild nd)
			{
				return nd.KeyId == KeyId && nd.KeyType == KeyType;
			}

			return base.IsTheSame(objectToCompare);
		}

		public override void CopyPropertiesFromAnother(
			AppObject anotherAppObject, bool actualiseNames = true)
		{
			// Base properties are copied first, then the SAIK fields overwrite them.
			base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
			if (anotherAppObject is SaikDeviceChild nd)
			{
				AssignedSlot = nd.AssignedSlot;
				DeviceId = nd.DeviceId;
				HWCode = nd.HWCode;
				ExternalKeyId = nd.ExternalKeyId;
				KeyType = nd.KeyType;
				Pin = nd.Pin;
				KeyId = nd.KeyId;
				SupervisedCollect = nd.SupervisedCollect;
				DeviceElementInformation = nd.DeviceElementInformation;
				// The lists are assigned by reference, not copied element by element.
				AssignedTimezones = nd.AssignedTimezones;
				AssignedEmployess = nd.AssignedEmployess;
			}
		}

		public bool SetElementState(object dev)
		{
			try
			{
				if (dev is SaikJsonKeyItem key)
				{
					// A null KeyState marks the item disconnected; any non-null value marks it
					// connected first.
					if (key.KeyState != null)
					{
						SetConnectedState(true);
						// The state values map as follows: -1 clears both on and notOn, 0 clears
						// on and sets notOn, 1 clears notOn and sets on. Any other value only
						// updates the connection.
						if (key.KeyState == -1)
						{
							if (HasActive(State.notOn))
							{
								Kernel.Instance.SetState(this, State.notOn, false);
							}

							if (HasActive(State.on))
							{
								Kernel.Instance.SetState(this, State.on, false);
							}
						}

						if (key.KeyState == 0)
						{
							if (HasActive(State.on))
							{
								Kernel.Instance.SetState(this, State.on, false);
							}

							Kernel.Instance.SetState(this, State.notOn
								, true);
						}

						if (key.KeyState == 1)
						{
							if (HasActive(State.notOn))
							{
								Kernel.Instance.SetState(this, State.notOn, false);
							}

							Kernel.Instance.SetState(this, State.on, true);
						}
					}
					else
					{
						SetConnectedState(false);
					}
				}

				// Anything that is not a SaikJsonKeyItem changes nothing and returns the current
				// connection flag.
				return IsConnected;
			}
			catch (Exception ex)
			{
				Utilities.LogsTools.AddErrorToFileWithInnerExceptions(
					"SaikKey SetElementState error:", ex);
			}

			return false;
		}

		/// <summary>
		/// Only scalar fields go out; the permission lists and state are not included, and KeyType
		/// is narrowed to int.
		/// </summary>
		public SaikJsonKeyItem MakeJsonKeyElement() =>
			new SaikJsonKeyItem()
			{
				AssignedSlot = AssignedSlot, DeviceId = DeviceId,
				HwCode = HWCode, ExternallKeyId = ExternalKeyId,
				KeyId = KeyId, Name = Name, Pin = Pin, KeyType = (int)KeyType,
				supervised_collect = SupervisedCollect
			};

		internal override void DoCommand(Order order)
		{
			// Each ancestor below the server must implement ISaikElement or the cast throws. The
			// walk ends at the first SaikServer, or when a lookup returns null, in which case no
			// command is sent.
			var server = AppObjects.Instance.GetAppObjectById(ParentId);
			while (server != null && !(server is SaikServer))
			{
				server =
					AppObjects.Instance.GetAppObjectById(
						((ISaikElement)server).ParentId);
			}

			if (server != null)
			{
				switch (order.Kind)
				{
					// Order kinds other than unblockElement and release are ignored.
					case OrderKind.unblockElement:
						Unlock(server);
						break;
					case OrderKind.release:
						ReleaseKey(server);
						break;
				}
			}
		}

		private void ReleaseKey(AppObject cent)
		{
			try
			{
				var saikServer = cent as SaikServer;
				if (saikServer != null)
				{
					// The request names this item by KeyId and DeviceId; release and unlock differ
					// only in OrderType, 3 and 4.
					var request = new SaikJsonOrderRequest()
					{
						KeyId = KeyId, DeviceId = DeviceId, OrderType = 3
					};
					if (saikServer.SendOrderCommand(request))
					{
						Kernel.Instance.AddLog(
							new DeviceLog(LogType.notUsedErr,
								this, Name, dictionary.Instance["Error on release key"],
								DateTime.Now, true));
					}
				}
			}
			catch (Exception ex)
			{
				Utilities.LogsTools.AddErrorToFileWithInnerExceptions(
					"Saik device child error: ", ex);
			}
		}

		private void Unlock(AppObject cent)
		{
			try
			{
				var saikServer = cent as SaikServer;
				if (saikServer != null)
				{
					var request = new SaikJsonOrderRequest()
					{
						KeyId = KeyId, DeviceId = DeviceId, OrderType = 4
					};
					if (saikServer.SendOrderCommand(request))
					{
						Kernel.Instance.AddLog(
							new DeviceLog(LogType.notUsedErr,
								this, Name, dictionary.Instance["Error on unlock key"],
								DateTime.Now, true));
					}
				}
			}
			catch (Exception ex)
			{
				Utilities.LogsTools.AddErrorToFileWithInnerExceptions(
					"Saik device child error: ", ex);
			}
		}

		[System.Xml.Serialization.XmlIgnore][IgnorePropertyOnComparasion]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				List<Order> res = new List<Order>();
				// RFID_WIEGAND, CODE_SCREEN and INTELLIREGISTER items offer no orders; every other
				// type offers release and unblock, which DoCommand handles.
				if (KeyType == (long)enSaikKeyType.RFID_WIEGAND || KeyType == (long)enSaikKeyType.CODE_SCREEN || KeyType == (long)enSaikKeyType.INTELLIREGISTER)
				{
					return res;
				}

				res.Add(new Order(OrderKind.release));
				res.Add(new Order(OrderKind.unblockElement));
				return res;
			}
		}

		[System.Xml.Serialization.XmlIgnore][IgnorePropertyOnComparasion]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				List<LogType> res = new List<LogType>()
				{
					LogType.omnimasterNotInGroupErr, LogType.omnimasterReaderOnline,
					LogType.omnimasterReader1Online, LogType.omnimasterButton,
					LogType.omnimasterButton1, LogType.notUsedErr,
					LogType.omnimasterOutput, LogType.omnimasterOutput1,
					LogType.omnimasterOutput2, LogType.omnimasterOutput3,
					LogType.obvariaOutput, LogType.omnimasterUserOut, LogType.omnimasterWrongCode,
					LogType.omnimasterBattery, LogType.omnimasterBadUnlockTime,
					LogType.omnimasterDoorOpenTooLong, LogType.omnimasterHoldAndUpErr,
					LogType.omnimasterKeyTaken, LogType.omnimasterKeyReturned
				};
				// The SAIK-specific log types come first, followed by those from the base class.
				res.AddRange(base.PossibleLogTypes);
				return res;
			}
		}

		[System.Xml.Serialization.XmlIgnore][IgnorePropertyOnComparasion]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				List<State> res = new List<State>();
				// The base states are extended with notOn and on, the two states SetElementState
				// sets and clears.
				res.AddRange(base.PossibleStates);
				res.Add(State.notOn);
				res.Add(State.on);
				return res;
			}
		}
	}
}
