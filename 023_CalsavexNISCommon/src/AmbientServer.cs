/*
 * Represents an Ambient audio server in the device tree: it holds the connection settings, builds
 * and tears down an AmbientUdpComEngine, queues control requests to it, and maps what the engine
 * reports onto kernel states and logs for this server and the objects below it. ForceConnect
 * builds the engine and EventAmbient, then starts two background loops: ControlStates drains
 * element state frames and ControlNotification drains raw notification frames. Both loops run
 * while IsConnected is true and turn protocol IDs into objects through GetAppObjectByIdAmbient,
 * which only searches this server's subtree. _counterErrorsServer is shared by the notification
 * loop and ForceConnect, and it decides when a success status may clear the server's own damage
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Seldelor.Utilities.Security;
using NorroTor;
using NorroTor.Enums;
using NorroTor.Interfaces;
using NorroTor.Messages;
using Logs.Enum;
using Task = System.Threading.Tasks.Task;

namespace Calsavex.NIS.Common
{
#pragma warning disable S4487 // Unread "private" fields should be removed

	/// <summary>
	/// Fields marked NonSerialized hold runtime-only state that is rebuilt on connect. Connection
	/// settings and passwords are public properties, so they are serialized.
	/// </summary>
	[Serializable]
	public class AmbientServer : CommonSystem, IUpdateConfiguration
	{
		/// <summary>
		/// Null until ForceConnect builds it, and set back to null by Disconnect and
		/// ConnectIfShoudBe. The request methods use ?. so they drop requests while it is null.
		/// </summary>
		[NonSerialized]
		internal AmbientUdpComEngine AmbientUdpCom = null;
		/// <summary>
		/// Maps state codes to message text for OnEventStateCode. ForceConnect creates it before it
		/// starts the background loops that call OnEventStateCode.
		/// </summary>
		[NonSerialized]
		private EventAmbient _eventAmbient = null;

		/// <summary>
		/// Raised for each decoded DeviceStateActivate and lowered for each DeviceStateRevoke,
		/// never below zero. A success status clears the server's own damage only while it is zero.
		/// ForceConnect resets it to 0 when SetConnectedState returns true.
		/// </summary>
		[NonSerialized]
		private int _counterErrorsServer = 0;

		/// <summary>
		/// Audio inputs that StopAudio also sends stop requests for, besides the regular
		/// AmbientAudioInput objects. The parameterized constructor creates the list.
		/// </summary>
		public List<AmbientAudioInputsHiden> AudioInputsHidens;
		public AmbientServer() { }
		public AmbientServer(string name, string ip, int port, string login, string password, string security = "")
			: base(name)
		{
			IP = ip;
			Port = port;
			Login = login;
			// Going through DecryptedPassword stores only the encrypted form and leaves Password
			// empty.
			DecryptedPassword = password;
			Security = security;
			AudioInputsHidens = new List<AmbientAudioInputsHiden>();
		}

		public string IP { get; set; }
		public int Port { get; set; }
		public string Login { get; set; }
		public string Password { get; set; }
		public string Security { get; set; }
		public string PasswordEncrypted { get; set; }
		/// <summary>
		/// The getter prefers a plain Password left in the configuration and otherwise decrypts
		/// PasswordEncrypted. A missing value or a failed decryption yields an empty string. The
		/// setter encrypts into PasswordEncrypted; an empty input or a failed encryption leaves it
		/// empty.
		/// </summary>
		[XmlIgnore]
		public string DecryptedPassword
		{
			get
			{
				if (!string.IsNullOrEmpty(Password))
				{
					return Password;
				}

				if (string.IsNullOrEmpty(PasswordEncrypted))
				{
					return "";
				}
				try
				{
					return SimpleEncryptor.DecryptFromString(PasswordEncrypted);
				}
				catch
				{
					return "";
				}
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					PasswordEncrypted = "";
				}
				else
				{
					try
					{
						PasswordEncrypted = SimpleEncryptor.EncryptToString(value);
					}
					catch
					{
						PasswordEncrypted = "";
					}
				}
				// Once Password is cleared, the getter falls through to the encrypted copy from
				// then on.
				Password = "";
			}
		}


		/// <summary>
		/// Adds damage and alarm to the base states; OnEventStateCode sets both.
		/// </summary>
		[XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				var ret = new List<State>
				{
				  State.damage,
				  State.alarm
				}.Concat(base.PossibleStates);
				return ret;
			}
		}

		/// <summary>
		/// Adds the log types that OnEventStateCode raises to those of the base class.
		/// </summary>
		[XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				var ret = new List<LogType>
				{
				  LogType.ACSCriticalError,
				  LogType.SetStateWarning,
				  LogType.ACSTMp,
				  LogType.DeviceStartAlarm,
					LogType.DeviceStopAlarm
				}.Concat(base.PossibleLogTypes);
				return ret;
			}
		}

		/// <summary>
		/// Offers only clearAlarm, without the base class's orders; DoCommand handles it.
		/// </summary>
		[XmlIgnore]
		public override IEnumerable<Order> PossibleOrders
		{
			get { return new List<Order> { new Order(OrderKind.clearAlarm) }; }
		}



		public override LicenseOption getLicenseOption()
		{
			return LicenseOption.Ambient;
		}

		/// <summary>
		/// After the base decides on the connection, an engine that still reports connected while
		/// this server is not connected under a permanent connection is disconnected, stopped and
		/// dropped, so the next ForceConnect builds a fresh one.
		/// </summary>
		internal override bool ConnectIfShoudBe()
		{
			var ret = base.ConnectIfShoudBe();

			if (!IsConnected && ifPermanentConnection && AmbientUdpCom != null && AmbientUdpCom.IsConnected)
			{
				AmbientUdpCom.Disconnect();
				AmbientUdpCom.StopThread();
				AmbientUdpCom = null;
			}
			return ret;
		}

		protected override bool ForceConnect()
		{
			// Moves a plain Password found in the configuration into PasswordEncrypted here, which
			// clears Password.
			if (!string.IsNullOrEmpty(Password))
			{
				DecryptedPassword = Password;
			}
			// The engine is built once and rebuilt only when the IP, port, login or password
			// differ from the values it was built with.
			if (AmbientUdpCom == null)
			{
				AmbientUdpCom = new AmbientUdpComEngine(IP, Port, Login, DecryptedPassword, Security);
				// When the engine disconnects, this server's connection is dropped and a reconnect
				// attempt is logged.
				AmbientUdpCom.OnDisconnect += (sender, eventArgs) => Disconnect();
				AmbientUdpCom.OnDisconnect +=
					(sender, eventArgs) =>
					Kernel.Instance.AddLog(new Alarm(LogType.DeviceTryToReconnect, this, Name, Log.GetTypeDescription(LogType.DeviceTryToReconnect), DateTime.Now));
			}
			else if (AmbientUdpCom.Ip != IP || AmbientUdpCom.Port != Port || AmbientUdpCom.LoginData.Login != Login || AmbientUdpCom.LoginData.Password != DecryptedPassword)
			{
				// The old engine's thread is stopped before the replacement is created.
				AmbientUdpCom.StopThread();
				AmbientUdpCom = new AmbientUdpComEngine(IP, Port, Login, DecryptedPassword, Security);
				AmbientUdpCom.OnDisconnect += (sender, eventArgs) => Disconnect();
				AmbientUdpCom.OnDisconnect +=
					(sender, eventArgs) =>
					Kernel.Instance.AddLog(new Alarm(LogType.DeviceTryToReconnect, this, Name, Log.GetTypeDescription(LogType.DeviceTryToReconnect), DateTime.Now));
			}


			if (_eventAmbient == null)
			{
				_eventAmbient = new EventAmbient();

			}
			// An engine that is not yet established gets its thread started and 500 ms to come up.
			// The connected state, the connect log and the failure reset are applied only on a
			// call that finds the engine already established.
			if (!AmbientUdpCom.IsEstablished)
			{
				AmbientUdpCom.StartThread();
				System.Threading.Thread.Sleep(500);
			}
			else if (AmbientUdpCom.IsEstablished)
			{
				// The error counter is reset only when SetConnectedState returns true.
				// FailureDelete then pulses the failure virtual input.
				if (SetConnectedState(AmbientUdpCom.IsEstablished))
				{
					_counterErrorsServer = 0;
				}
				AddLogAndSetDeviceState(LogType.DeviceConnect);
				FailureDelete();
			}
			else if (lastConnectionLogType != LogType.DeviceNoConnect)
			{
				AddLogAndSetDeviceState(LogType.DeviceNoConnect);
			}

			// Children follow IsConnected, and both loops are started on every call. Each loop
			// ends as soon as IsConnected is false.
			SetAllChildren(IsConnected);
			ControlStates();
			ControlNotification();
			// The result is the engine's IsEstablished flag, not this server's IsConnected.
			return AmbientUdpCom.IsEstablished;
		}

		/// <summary>
		/// When connected, a finish request is queued before the engine thread is stopped; then the
		/// connected state is cleared, a reconnect is logged and every descendant is set
		/// disconnected. When not connected, only the engine is stopped and dropped. Both paths
		/// return true.
		/// </summary>
		public override bool Disconnect()
		{
			if (IsConnected)
			{
				if (AmbientUdpCom != null)
				{
					AmbientUdpCom.AddRequest(new FinishConectionRequest());
					AmbientUdpCom.StopThread();
					AmbientUdpCom = null;
				}


				Kernel.Instance.SetState(this, State.connected, false);
				AddLogAndSetDeviceState(LogType.DeviceTryToReconnect);
				SetAllChildren(false);
				return true;
			}
			if (AmbientUdpCom != null)
			{
				AmbientUdpCom.StopThread();
				AmbientUdpCom = null;
			}
			return true;
		}

		internal override void DoCommand(Order order)
		{
			// clearAlarm acts only while an engine exists; other orders are ignored.
			if (order.Kind == OrderKind.clearAlarm && AmbientUdpCom != null)
			{
				FailureDelete();
			}
		}

		public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
		{
			// Delegates to AmbientConfigurationUpdater with this server and its Id; isActive and
			// message are passed through by reference.
			return new AmbientConfigurationUpdater(newElements, progressReporter, Id, this).Update(ref isActive, ref message);
		}

		/// <summary>
		/// Sets the connected state of every descendant depth first: direct children here, deeper
		/// levels through SetAllChildrenForId. For example, with server, then zone, then input, the
		/// zone is set first, then the recursion for the zone sets the input.
		/// </summary>
		protected override void SetAllChildren(bool condition)
		{
			foreach (var appObject in AppObjects.Instance.GetAppObjectsForParentId(Id))
			{
				Kernel.Instance.SetState(appObject.Id, State.connected, Tools.BoolToInt(condition));
				var appObjectForParentCollection = AppObjects.Instance.GetAppObjectsForParentId(appObject.Id);
				if (appObjectForParentCollection != null && appObjectForParentCollection.Count > 0)
				{
					SetAllChildrenForId(condition, appObject.Id);
				}
			}
		}
		/// <summary>
		/// Same walk as SetAllChildren, started from any parent id; it stops at objects with no
		/// children.
		/// </summary>
		private void SetAllChildrenForId(bool condition, long id)
		{
			foreach (var appObject in AppObjects.Instance.GetAppObjectsForParentId(id))
			{
				Kernel.Instance.SetState(appObject.Id, State.connected, Tools.BoolToInt(condition));
				var appObjectForParentCollection = AppObjects.Instance.GetAppObjectsForParentId(appObject.Id);
				if (appObjectForParentCollection != null && appObjectForParentCollection.Count > 0)
				{
					SetAllChildrenForId(condition, appObject.Id);
				}
			}
		}


		/// <summary>
		/// These request methods only queue a request and always return true. Without an
		/// AmbientUdpCom the request is dropped.
		/// </summary>
		public bool TurnOnVirtualInput(uint idVirtualInput)
		{
			AmbientUdpCom?.AddRequest(new SetVirtualInputState(idVirtualInput, StateInputOutput.on));
			return true;
		}

		public bool TurnOffVirtualInput(uint idVirtualInput)
		{
			AmbientUdpCom?.AddRequest(new SetVirtualInputState(idVirtualInput, StateInputOutput.off));
			return true;
		}

		public bool SwitchVirtualInput(uint idVirtualInput)
		{
			AmbientUdpCom?.AddRequest(new SetVirtualInputState(idVirtualInput, StateInputOutput.switchto));
			return true;
		}

		public bool TurnOnInput(uint idControlInput)
		{
			AmbientUdpCom?.AddRequest(new SetControlInputState(idControlInput, StateInputOutput.on));
			return true;
		}

		public bool TurnOffInput(uint idControlInput)
		{
			AmbientUdpCom?.AddRequest(new SetControlInputState(idControlInput, StateInputOutput.off));
			return true;
		}

		/// <summary>
		/// Queues one StartAudioConnection. ControlNotification updates the zone and input states
		/// when an AudioConnectionStart notification arrives.
		/// </summary>
		public bool StartAudio(uint idAudioAmbient, uint idZoneAmbient)
		{
			AmbientUdpCom?.AddRequest(new StartAudioConnection(idAudioAmbient, idZoneAmbient));
			return true;
		}

		public bool StopAudio(uint idZoneAmbient)
		{
			// Sends a stop for the zone paired with every AmbientAudioInput in the whole object
			// collection, whichever server it is under, then for every hidden input. It returns
			// true even without an engine.
			foreach (AmbientAudioInput aai in AppObjects.Instance.Collection.OfType<AmbientAudioInput>())
			{
				AmbientUdpCom?.AddRequest(new StopAudioConnection(aai.IdAmbient, idZoneAmbient));
			}

			foreach (AmbientAudioInputsHiden hideAAI in AudioInputsHidens)
			{
				AmbientUdpCom?.AddRequest(new StopAudioConnection(hideAAI.IdAmbient, idZoneAmbient));
			}
			return true;
		}

		public bool FailureDelete() //Failure delete simulate => Off-On-Off virtual input
		{
			// Looks up the virtual input named exactly "Failure delete" whose Server is this
			// instance.
			var failureDelete = AppObjects.Instance.Collection.OfType<AmbientVirtualInput>().Where(x => x.NameAmbient == "Failure delete" && x.Server == this).FirstOrDefault();

			if (failureDelete != null)
			{
				// Turning the input off first when it is already on makes the following on request
				// a real change.
				if (failureDelete.States[State.on] == 1)//1 => 0
				{
					TurnOffVirtualInput(failureDelete.IdAmbient);
				}
				TurnOnVirtualInput(failureDelete.IdAmbient);//0 => 1
				// Blocks the calling thread for one second between the on and off requests;
				// ForceConnect and DoCommand call this synchronously.
				System.Threading.Thread.Sleep(1000);
				TurnOffVirtualInput(failureDelete.IdAmbient);//1 => 0
				return true;
			}

			// False means this server has no such input and nothing was queued.
			return false;
		}

		private AppObject GetAppObjectByIdAmbient(uint idAmbient)
		{
			// This searches the objects under this server and returns the first element with the given
			// protocol ID, or null when there is none.
			AppObject appObject = AppObjects.Instance.Collection.OfType<AppObject>().Where(x => x is IAmbientElem && (x as IAmbientElem)?.IdAmbient == idAmbient && IsUnderThisServer(x)).FirstOrDefault();
			return appObject;
		}

		private bool IsUnderThisServer(AppObject appObject)
		{
			// Climbs the parent chain until this server is reached or the chain ends.
			SystemElem elem = appObject as SystemElem;
			while (elem != null && elem.ParentId != Id)
			{
				elem = AppObjects.Instance.GetAppObjectById(elem.ParentId) as SystemElem;
			}
			// True only when the chain reached an element whose ParentId is this server's Id. The
			// loop ends with null when a parent is missing or is not a SystemElem.
			return elem != null;
		}

		/// <summary>
		/// Background loop that drains element state frames while IsConnected. It waits up to 200
		/// ms per take so it rechecks IsConnected often; frames that are not IAmbientStateElem are
		/// discarded.
		/// </summary>
		private void ControlStates()
		{
			Task.Run(() =>
			{
				while (IsConnected)
				{
					AmbientBuilidFrame ping = null;
					if (AmbientUdpCom.CollectionElementsStates.TryTake(out ping, 200))
					{
						if (ping is IAmbientStateElem)
						{
							AppObject appObjAmbient = GetAppObjectByIdAmbient((ping as IAmbientStateElem).Id);
							ZoneState zoneState = ping as ZoneState;
							// A zone frame with a known zone sets the zone's state, and a non-zero
							// AudioInputID also marks that audio input on. Any other state frame,
							// or a zone frame whose zone is not found, goes to
							// SetAmbientInsOutsState, which ignores a null object.
							if (zoneState != null && appObjAmbient != null)
							{
								SetAmbientZoneState((ping as ZoneState).State, appObjAmbient); //Zone             


								if (zoneState.AudioInputID != 0)
								{
									appObjAmbient = GetAppObjectByIdAmbient(zoneState.AudioInputID);
									SetAmbientAudioInState(appObjAmbient, true);
								}
							}
							else
							{
								SetAmbientInsOutsState((ping as IAmbientStateElem).State, appObjAmbient);
							}

						}
					}

				}
			});
		}
		/// <summary>
		/// Maps a zone state code onto kernel states; a log entry is added only when SetState
		/// returns true.
		/// </summary>
		private void SetAmbientZoneState(uint stateUint, AppObject appObj)
		{
			switch (stateUint)
			{
				case (uint)AmbientZoneState.Updating:
					// Updating clears damage, Blocked and on together.
					if (Kernel.Instance.SetState(appObj, State.damage, false))
					{
						Kernel.Instance.AddLog(new DeviceLog(LogType.RemoteUpdateObjectError, appObj, appObj.Name, Log.GetTypeDescription(LogType.RemoteUpdateObjectError), DateTime.Now));
					}

					if (Kernel.Instance.SetState(appObj, State.Blocked, false))
					{
						Kernel.Instance.AddLog(new DeviceLog(LogType.ActuatorContactBlockStart, appObj, appObj.Name, Log.GetTypeDescription(LogType.ActuatorContactBlockStart), DateTime.Now));
					}
					Kernel.Instance.SetState(appObj, State.on, false);
					break;
				case (uint)AmbientZoneState.Blocked:
					if (Kernel.Instance.SetState(appObj, State.Blocked, true))
					{
						Kernel.Instance.AddLog(new DeviceLog(LogType.ActuatorContactBlockStop, appObj, appObj.Name, Log.GetTypeDescription(LogType.ActuatorContactBlockStop), DateTime.Now));
					}
					break;
				case (uint)AmbientZoneState.Alarm:
				// Both alarm variants set damage.
				case (uint)AmbientZoneState.AlarmUndecorrelate:
					if (Kernel.Instance.SetState(appObj, State.damage, true))
					{
						Kernel.Instance.AddLog(new Alarm(LogType.RemoteUpdateObjectProcess, appObj, appObj.Name, Log.GetTypeDescription(LogType.RemoteUpdateObjectProcess), DateTime.Now));
					}
					break;
				default:
					// Any other code counts as audio activity when it is from
					// SimpleAudioTransponding up to 0x1FFF, or 0x4000 and above. For example,
					// 0x4001 sets on, while codes from 0x2000 to 0x3FFF that match no case above
					// change nothing.
					if (((stateUint >= (uint)AmbientZoneState.SimpleAudioTransponding)
						&& (stateUint < 0x2000)) ||
						(stateUint >= 0x4000))
					{
						if (Kernel.Instance.SetState(appObj, State.on, true))
						{
							Kernel.Instance.AddLog(new DeviceLog(LogType.ChannelActuatorPolyStart, appObj, appObj.Name, Log.GetTypeDescription(LogType.ChannelActuatorPolyStart), DateTime.Now));
						}
					}
					break;
			}
		}

		/// <summary>
		/// Only the on and off codes act, and only with a found object. Input objects get guard
		/// logs and every other object gets actuator logs.
		/// </summary>
		private void SetAmbientInsOutsState(uint state, AppObject appObj)
		{
			if ((state == (uint)StateInputOutput.on) && (appObj != null))
			{
				if (Kernel.Instance.SetState(appObj, State.on, true))
				{
					LogType lg = appObj is Input ? LogType.InputGuardOn : LogType.OutpuActuatorOn;
					Kernel.Instance.AddLog(new DeviceLog(lg, appObj, appObj.Name, Log.GetTypeDescription(lg), DateTime.Now));
				}
			}
			else if ((state == (uint)StateInputOutput.off) && (appObj != null))
			{
				if (Kernel.Instance.SetState(appObj, State.on, false))
				{
					LogType lg = appObj is Input ? LogType.InputGuardOff : LogType.OutpuActuatorOff;
					Kernel.Instance.AddLog(new DeviceLog(lg, appObj, appObj.Name, Log.GetTypeDescription(lg), DateTime.Now));
				}
			}
		}
		/// <summary>
		/// Sets or clears on for an audio input or multicast object and logs the start or stop; a
		/// null object is ignored.
		/// </summary>
		private void SetAmbientAudioInState(AppObject appObj, bool condition)
		{
			if (appObj != null)
			{
				if (Kernel.Instance.SetState(appObj, State.on, condition))
				{
					LogType lg = condition ? LogType.ChannelActuatorPolyStart : LogType.ChannelActuatorPolyStop;
					Kernel.Instance.AddLog(new DeviceLog(lg, appObj, appObj.Name, Log.GetTypeDescription(lg), DateTime.Now));
				}
			}
		}

		/// <summary>
		/// Turns a device status code into states and logs for the object with that protocol ID. It
		/// uses this server when deviceId is 0 or not found under it. Messages come from
		/// _eventAmbient, fall back to "Unrecognized message", and are translated before logging.
		/// </summary>
		private void OnEventStateCode(uint stateCode, uint deviceId = 0)
		{
			string message;
			message = _eventAmbient.TryGetValue(stateCode, out message) ? message : "Unrecognized message";

			AppObject currObject = deviceId == 0 ? this : GetAppObjectByIdAmbient(deviceId) ?? this;

			// Codes below 0x20000 mark the object damaged and raise a critical alarm.
			if (stateCode < 0x20000)//StatePingError - 0x20000 
			{
				Kernel.Instance.SetState(currObject, State.damage, true);
				Kernel.Instance.AddLog(new Alarm(LogType.ACSCriticalError, currObject, currObject.Name,
					Translation.dictionary.Instance[message], DateTime.Now));
			}
			else if (stateCode >= 0x20000 && stateCode < 0x30000) //Ping Send / StateRevoke
			{
				// Codes 0x20000 to 0x2FFFF only add a warning log.
				Kernel.Instance.AddLog(new DeviceLog(LogType.SetStateWarning, currObject, currObject.Name,
					Translation.dictionary.Instance[message], DateTime.Now));
			}
			else if (stateCode == 0x30101 || stateCode == 0x30102 || stateCode == 0x70102) //Alarm / AlarmUndecorrelate / DecorelateAccepted
			{
				// 0x70102 minus 0x40000 is 0x30102, so it clears the alarm the way
				// AlarmUndecorrelate does and uses that code's message; only 0x30101 sets the
				// alarm.
				if (stateCode == 0x70102) //DecorelateAccepted
				{
					stateCode -= (0x40000);
				}
				message = _eventAmbient.TryGetValue(stateCode, out message) ? message : "Unrecognized message";
				var val = (stateCode == 0x30101);
				if (Kernel.Instance.SetState(currObject, State.alarm, val))
				{
					if (val)
					{
						Kernel.Instance.AddLog(new Alarm(LogType.DeviceStartAlarm, currObject, currObject.Name,
							Translation.dictionary.Instance[message], DateTime.Now));
					}
					else
					{
						Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceStopAlarm, currObject, currObject.Name,
							Translation.dictionary.Instance[message], DateTime.Now));
					}
				}
			}
			else if (stateCode == 0x30113 || stateCode == 0x30119) //SimpleCliProhibit / HTTPDownloadProhibit
			{
				// These two codes only add a log entry; other codes from 0x30000 to 0x4FFFF change
				// nothing.
				Kernel.Instance.AddLog(new DeviceLog(LogType.ACSTMp, currObject, currObject.Name,
					Translation.dictionary.Instance[message], DateTime.Now));
			}
			else if (stateCode >= 0x50000) //Status succeeded 
			{
				// Codes from 0x50000 are revokes that ControlNotification shifted up; subtracting
				// 0x40000 restores the original code for the message lookup. For example, a revoke
				// of 0x10007 arrives as 0x50007 and is looked up as 0x10007.
				stateCode -= (0x40000);
				message = _eventAmbient.TryGetValue(stateCode, out message) ? message : "Unrecognized message";

				Kernel.Instance.AddLog(new DeviceLog(LogType.DeviceStopAlarm, currObject, currObject.Name,
					Translation.dictionary.Instance[message], DateTime.Now));

				// The server's own damage is cleared only while no device error is still counted;
				// damage on any other object is cleared directly.
				if (currObject == this && _counterErrorsServer == 0) // Reset StatePingError
				{
					Kernel.Instance.SetState(currObject, State.damage, false);
				}
				else if (currObject != this)
				{
					Kernel.Instance.SetState(currObject, State.damage, false);//Reset essence state
				}
			}


		}

		/// <summary>
		/// Background loop that decodes raw notification frames while IsConnected, with the same
		/// 200 ms wait per take. Each case decodes the frame into its message type and skips the
		/// frame when decoding fails.
		/// </summary>
		private void ControlNotification()
		{

			Task.Run(() =>
			{
				while (IsConnected)
				{
					byte[] dataReceived;

					if (AmbientUdpCom.CollectionNotificationData.TryTake(out dataReceived, 200))
					{
						var notifiType = new NotificationDataBase().GetDecodeNotificationType(dataReceived);

						switch (notifiType)
						{
							// Alive, StatusLine and LoginError frames are ignored.
							case NotifiTypesMssg.Alive:
							case NotifiTypesMssg.StatusLine:
							case NotifiTypesMssg.LoginError:
								continue;
							case NotifiTypesMssg.Status:
								{
									var status = new StatusReport();
									if (!status.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									// Only status codes from 0x20000 up to 0x4FFFF are passed on.
									// They carry no device ID, so they apply to this server.
									if (status.StateCode >= 0x20000 && status.StateCode < 0x50000)
									{
										OnEventStateCode(status.StateCode);
									}
									continue;
								}
							case NotifiTypesMssg.DeviceStateActivate:
								{
									var deviceStateActivate = new DeviceStateActivate();
									if (!deviceStateActivate.DecodeResponseFrame(dataReceived))
									{
										continue;
									}
									// The counter is raised before handling, so a later success
									// status for the server leaves its damage set while device
									// errors remain.
									_counterErrorsServer += 1;
									OnEventStateCode(deviceStateActivate.StateCode, deviceStateActivate.DeviceID);
									continue;
								}
							case NotifiTypesMssg.DeviceStateRevoke:
								{
									var deviceStateRevoke = new DeviceStateRevoke();
									deviceStateRevoke.DecodeResponseFrame(dataReceived);
									if (_counterErrorsServer > 0)
									{
										_counterErrorsServer -= 1;
									}

									// Adding 0x40000 routes the revoked code into the success
									// branch of OnEventStateCode, which subtracts it again. For
									// example, a revoke of 0x10003 is handled as 0x50003.
									OnEventStateCode(deviceStateRevoke.StateCode + (0x40000), deviceStateRevoke.DeviceID);
									continue;

								}
							case NotifiTypesMssg.AudioConnectionStart:
								{
									var audioConnectionStart = new AudioConnectionStart();
									if (!audioConnectionStart.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									// A started connection marks the zone through the
									// audio-activity branch of SetAmbientZoneState and sets the
									// audio input on.
									var zone = GetAppObjectByIdAmbient(audioConnectionStart.ZoneID);
									SetAmbientZoneState((uint)AmbientZoneState.SimpleAudioTransponding, zone);

									var simpleAudio = GetAppObjectByIdAmbient(audioConnectionStart.AudioInputID);
									SetAmbientAudioInState(simpleAudio, true);
									continue;
								}
							case NotifiTypesMssg.AudioConnectionStop:
								{
									var audioConnectionStop = new AudioConnectionStop();
									if (!audioConnectionStop.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									var zone = GetAppObjectByIdAmbient(audioConnectionStop.ZoneID);
									// A stop clears on for the zone directly and logs it, then
									// clears the audio input.
									if (Kernel.Instance.SetState(zone, State.on, false))
									{
										Kernel.Instance.AddLog(new DeviceLog(LogType.ChannelActuatorPolyStop, zone, zone.Name, Log.GetTypeDescription(LogType.ChannelActuatorPolyStop), DateTime.Now));
									}

									var simpleAudio = GetAppObjectByIdAmbient(audioConnectionStop.AudioInputID);
									SetAmbientAudioInState(simpleAudio, false);
									continue;
								}
							case NotifiTypesMssg.AudioInputMute:
								{
									var audioInputMute = new AudioInputMute();
									if (!audioInputMute.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									var audioInput = GetAppObjectByIdAmbient(audioInputMute.AudioID);
									// Mute sets Blocked on the audio input and unmute clears it;
									// each is logged only when SetState returns true.
									if (Kernel.Instance.SetState(audioInput, State.Blocked, true))
									{
										Kernel.Instance.AddLog(new DeviceLog(LogType.ActuatorContactBlockStop, audioInput, audioInput.Name, Log.GetTypeDescription(LogType.ActuatorContactBlockStop), DateTime.Now));
									}
									continue;
								}
							case NotifiTypesMssg.AudioInputUnMute:
								{
									var audioInputUnMute = new AudioInputUnMute();
									if (!audioInputUnMute.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									var audioInput = GetAppObjectByIdAmbient(audioInputUnMute.AudioID);
									if (Kernel.Instance.SetState(audioInput, State.Blocked, false))
									{
										Kernel.Instance.AddLog(new DeviceLog(LogType.ActuatorContactBlockStart, audioInput, audioInput.Name, Log.GetTypeDescription(LogType.ActuatorContactBlockStart), DateTime.Now));
									}
									continue;
								}
							case NotifiTypesMssg.AudioMultiCastStart:
								{
									var audioMultiCastStart = new AudioMultiCastStart();
									if (!audioMultiCastStart.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									// Multicast start and stop reuse the audio-input handling.
									var multicast = GetAppObjectByIdAmbient(audioMultiCastStart.MulticastID);
									SetAmbientAudioInState(multicast, true);
									continue;
								}
							case NotifiTypesMssg.AudioMultiCastStop:
								{
									var audioMultiCastStop = new AudioMultiCastStop();
									if (!audioMultiCastStop.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									var multicast = GetAppObjectByIdAmbient(audioMultiCastStop.MulticastID);
									SetAmbientAudioInState(multicast, false);
									continue;

								}
							case NotifiTypesMssg.ZoneDamaged:
								{
									var zoneDamaged = new ZoneDamaged();
									if (!zoneDamaged.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									var applObj = GetAppObjectByIdAmbient(zoneDamaged.ControlCartID);
									// A damaged zone is handled like a zone alarm, so damage is
									// set.
									SetAmbientZoneState((uint)AmbientZoneState.Alarm, applObj);

									continue;
								}
							case NotifiTypesMssg.ZoneUndamaged:
								{
									var zoneUndamaged = new ZoneUndamaged();
									if (!zoneUndamaged.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									var appObj = GetAppObjectByIdAmbient(zoneUndamaged.ControlCartID);
									// Undamaged clears damage directly rather than through the
									// Updating case, so Blocked and on are left as they are.
									if (Kernel.Instance.SetState(appObj, State.damage, false))
									{
										Kernel.Instance.AddLog(new DeviceLog(LogType.RemoteUpdateObjectError, appObj, appObj.Name, Log.GetTypeDescription(LogType.RemoteUpdateObjectError), DateTime.Now));
									}
									continue;
								}
							case NotifiTypesMssg.ZoneBlocked:
								{
									var zoneBlocked = new ZoneBlocked();
									if (!zoneBlocked.DecodeResponseFrame(dataReceived))
									{
										continue;
									}
									var zone = GetAppObjectByIdAmbient(zoneBlocked.ZoneID);
									// Blocking goes through SetAmbientZoneState; unblocking clears
									// Blocked directly.
									SetAmbientZoneState((uint)AmbientZoneState.Blocked, zone);

									continue;

								}
							case NotifiTypesMssg.ZoneUnblocked:
								{
									var zoneUnblocked = new ZoneUnblocked();
									if (!zoneUnblocked.DecodeResponseFrame(dataReceived))
									{
										continue;
									}
									var zone = GetAppObjectByIdAmbient(zoneUnblocked.ZoneID);
									if (Kernel.Instance.SetState(zone, State.Blocked, false))
									{
										Kernel.Instance.AddLog(new DeviceLog(LogType.ActuatorContactBlockStart, zone, zone.Name, Log.GetTypeDescription(LogType.ActuatorContactBlockStart), DateTime.Now));
									}

									continue;
								}
							case NotifiTypesMssg.FailureAccepted:
								{
									var failureAcp = new FailureAccepted();

									// FailureAccepted frames are decoded but change no state.
									if (!failureAcp.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									continue;
								}
							case NotifiTypesMssg.ControlInputStateNotifi:
								{
									var controlInputState = new ControlInputStateNotifi();

									if (!controlInputState.DecodeResponseFrame(dataReceived))
									{
										continue;
									}

									// Control input and output notifications share
									// SetAmbientInsOutsState, which ignores an ID not found under
									// this server.
									SetAmbientInsOutsState(controlInputState.InputState, GetAppObjectByIdAmbient(controlInputState.InputID));
									continue;
								}
							case NotifiTypesMssg.ControlOutputStateNotifi:
								{
									var controlOutputState = new ControlOutputStateNotifi();

									if (!controlOutputState.DecodeResponseFrame(dataReceived))
									{
										continue;
									}
									SetAmbientInsOutsState(controlOutputState.OutputState, GetAppObjectByIdAmbient(controlOutputState.OutputID));
									continue;
								}


						}
					}
				}
			});
		}
	}
	#pragma warning restore S4487 	// Unread "private" fields should be removed
}
