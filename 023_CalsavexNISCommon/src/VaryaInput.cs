/*
 * Tracks one input of a VARYA device through its "{type}{nn}_inp{mm}_raw" SNMP object, keeping on,
 * alarm, damage, sabotage and connected states in the Kernel. Values are pushed through
 * RaiseStateChanged or polled through AskForInputState via the root VaryaCentralUnit. Pushed
 * values go to SetInputState, which always updates on and, depending on EventNumber, may also
 * update damage, sabotage or alarm. An alarm becoming active also raises alarmProgram. Errors mark
 * only this input disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvaria.Configuration;
using Obvaria.Events;
using Lextm.SharpSnmpLib;
using Logs.Enum;
using Calsavex.NIS.Common;
using Obvaria.Interfaces;
using System.Net.Sockets;
using Translation;
using Utilities;
using Lextm.SharpSnmpLib.Messaging;
using IntegrationsCommunication;
using IntegrationsCommunication.SNMP;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class VaryaInput : Input, IObvariaIOR, IObvariaElement, Varya.Interfaces.IVaryaElement, INotifyStateAndElement, IUndeletableElement
	{
		/// <summary>
		/// Together with ParentDeviceNumber and Nb it forms the object name: type "ABC", 1 and 5
		/// give "ABC01_inp05_raw".
		/// </summary>
		public string ParentDeviceType { get; set; }

		public long VaryaDeviceId { get; set; }

		// IObvariaElement under its Obvaria names, for the callers that reach this element through it.
		long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
		Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
		System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
		System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }
		public ObvariaElementType VaryaElement { get; set; }

		public long ParentDeviceNumber { get; set; }
		/// <summary>
		/// Selects the extra state in SetInputState. A missing JSON value becomes 0, which selects
		/// none.
		/// </summary>
		public int EventNumber { get; set; }
		public int AreaNumber { get; set; }
		public int Negation { get; set; }

		#region

		/// <summary>
		/// VaryaOIDStates returns this list as is, so every entry counts as a state OID.
		/// </summary>
		public List<ObvariaOID> VaryaSNMPData { get; set; }

		[System.Xml.Serialization.XmlIgnore]
		public List<string> PossibleSNMPObjects
		{
			get
			{
				return new List<string>
				{
					string.Format("{0}{1}_inp{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"),Nb.ToString("D2"))
				};
			}
		}

		#endregion

		public VaryaInput() : base() { }

		/// <summary>
		/// Works like the expander's SetElemState, and an alarm onset accepted by the Kernel also
		/// sets alarmProgram. Nothing in this class clears alarmProgram, so it stays set after the
		/// alarm ends.
		/// </summary>
		public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText)
		{
			if (HasActive(s) != val)
			{
				if (Kernel.Instance.SetState(ao, s, val))
				{
					AddLog(ao, val, begin, beginText, end, endText);
					if (s == State.alarm)
					{
						if (val)
						{
							Kernel.Instance.SetState(this, State.alarmProgram, val);
						}
					}
				}
			}
			else
			{
				Kernel.Instance.SetState(ao, s, val);
			}
		}

		/// <summary>
		/// Chooses the begin or end type and text by val and stamps the entry with local time.
		/// </summary>
		private void AddLog(AppObject ao, bool val, LogType begin, string beginText, LogType end, string endText)
		{
			DeviceLog log;
			if (val)
			{
				log = new DeviceLog(begin, ao, ao.Name, beginText, DateTime.Now, true);
			}
			else
			{
				log = new DeviceLog(end, ao, ao.Name, endText, DateTime.Now, true);
			}
			if (log != null)
			{
				Kernel.Instance.AddLog(log);
			}
		}

		public void SetInputState(int val)
		{
			// The on state logs InputConnectedTheft when it turns on and InputDisconnectedAlarm
			// when it turns off.
			SetElemState(this, State.on, Tools.IntToBool(val), LogType.InputConnectedTheft, dictionary.Instance["Input on"], LogType.InputDisconnectedAlarm, dictionary.Instance["Input off"]);

			//141 - damage_begin
			//84 - sabotage_begin
			if (EventNumber == 141)
			{
				// Both texts come from the same call with the current val; AddLog then picks one
				// by that val.
				SetElemState(this, State.damage, Tools.IntToBool(val), LogType.DamageBegin, VaryaHelper.GetEventDescription(EventNumber, val, ""), LogType.DamageEnd, VaryaHelper.GetEventDescription(EventNumber, val, ""));
			}
			else
				if (EventNumber == 84)
			{
				SetElemState(this, State.sabotage, Tools.IntToBool(val), LogType.SabotageBegin, VaryaHelper.GetEventDescription(EventNumber, val, ""), LogType.SabotageEnd, VaryaHelper.GetEventDescription(EventNumber, val, ""));
			}
			else
				if (EventNumber == 80)
			{
				// Event 80 drives the alarm state, so an alarm onset here also raises alarmProgram
				// through SetElemState.
				SetElemState(this, State.alarm, Tools.IntToBool(val), LogType.EntryZoneWarning, VaryaHelper.GetEventDescription(EventNumber, val, ""), LogType.EntryZoneStop, VaryaHelper.GetEventDescription(EventNumber, val, ""));
			}
		}

		public void RaiseStateChanged(ObvariaStateEvent e)
		{
			string dataName = Name;
			try
			{
				// This runs before the description match, so a null response for any object marks
				// this input disconnected.
				if (e.Response == null)
				{
					throw new Exception(dictionary.Instance["NoData"]);
				}
				if (e.Request.Description == string.Format("{0}{1}_inp{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")))
				{
					dataName = Name + e.Request.Description;
					if (e.IsComplete)
					{
						// Connected is written only when not already active, and IsComplete is
						// true here, so this sets it.
						if (!HasActive(State.connected))
						{
							Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(e.IsComplete));
						}
						Variable response = e.Response.FirstOrDefault();
						if (response != null)
						{
							if (response.Data == null)
							{
								throw new Exception(dictionary.Instance["NoData"]);
							}
							if (!(response.Data is Integer32) && !(response.Data is Null))
							{
								string name = dictionary.Instance["UnknownDataType"];
								Type t = response.Data.GetType();
								if (t != null)
								{
									name = t.Name;
								}
								throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " + dictionary.Instance["Received data type"] + ": " + name);
							}
							int res = (response.Data is Null) ? 0 : ((Integer32)response.Data).ToInt32();
							// A complete reply with an SNMP Null is handled as 0.
							SetInputState(res);
							// Checked after SetInputState, so an alarm that is still active keeps
							// alarmProgram set even when nothing changed on this update.
							if (HasActive(State.alarm))
							{
								Kernel.Instance.SetState(this, State.alarmProgram, true);
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Unlike the expander, only this input is marked disconnected. The method is
				// virtual, so subclasses may widen it.
				SetConnectedState(false);
				LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + dataName + " ", exc);
			}
		}

		public virtual void SetConnectedState(bool val)
		{
			Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
		}

		public VaryaInput(string name, long parentId, VaryaJSONInput jsonInput) : base(name, jsonInput.InputNumber, parentId)
		{
			EventNumber = jsonInput.EventNumber.HasValue ? jsonInput.EventNumber.Value : 0;
			AreaNumber = jsonInput.AreaNumber.HasValue ? jsonInput.AreaNumber.Value : 0;
			Negation = jsonInput.Negation;
		}

		public string OID { get; set; }

		public event EventHandler<ObvariaStateEvent> OnStateChanged;

		public event EventHandler OnEventChanged;

		public bool ConnectElement(ref IList<Variable> list)
		{
			return true;
		}

		/// <summary>
		/// Returns the raw integer, or null when the root is not a VaryaCentralUnit, the reply has
		/// no variable, or a non-network error occurred. Retries follow the expander's poll:
		/// network errors retry up to MaxAttempts and then throw.
		/// </summary>
		public System.Nullable<int> AskForInputState()
		{
			System.Nullable<int> result = null;
			try
			{
				AppObject ao = AppObjects.Instance.FindRoot(this);
				if ((ao != null) && (ao is VaryaCentralUnit))
				{
					string comment = "";
					List<Variable> l = (ao as VaryaCentralUnit).GetVariableDeviceStateByPattern(string.Format("{0}{1}_inp{2}_raw", ParentDeviceType, ParentDeviceNumber.ToString("D2"), Nb.ToString("D2")), this);
					int attempts = 0;
					while (attempts < VaryaHelper.MaxAttempts)
					{
						SNMPResponse response = (ao as VaryaCentralUnit).SendMessage(l, comment);
						if (response.HasError)
						{
							attempts++;
							if (response.IsAnyNetworkException())
							{
								result = null;
								if (attempts == VaryaHelper.MaxAttempts)
								{
									throw response.ErrorException;
								}
								else
								{
									System.Threading.Thread.Sleep((ao as VaryaCentralUnit).AskStateTimeout);
									continue;
								}
							}
							else
							{
								result = null;
								SetConnectedState(false);
								System.Threading.Thread.Sleep((ao as VaryaCentralUnit).AskStateTimeout);
								return result;
							}
						}
						else
						{
							attempts = VaryaHelper.MaxAttempts;
							// Connected is set before the value is validated; a bad value makes
							// the catch reset it.
							SetConnectedState(true);
							if (response.Data != null)
							{
								Variable var = response.Data.FirstOrDefault();
								if (var != null)
								{
									if (var.Data == null)
									{
										throw new Exception(dictionary.Instance["NoData"]);
									}
									// Unlike RaiseStateChanged, an SNMP Null is an error here, so
									// the poll returns null and marks the input disconnected.
									if (!(var.Data is Integer32))
									{
										string name = dictionary.Instance["UnknownDataType"];
										Type t = var.Data.GetType();
										if (t != null)
										{
											name = t.Name;
										}
										throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " + dictionary.Instance["Received data type"] + ": " + name);
									}
									result = ((Integer32)var.Data).ToInt32();
								}
							}
						}
					}
				}
			}
			catch (SocketException exc)
			{
				// Socket and SNMP timeout exceptions reach the caller without disconnecting or
				// logging.
				throw exc;
			}
			catch (Lextm.SharpSnmpLib.Messaging.TimeoutException exc)
			{
				throw exc;
			}
			catch (Exception exc)
			{
				result = null;
				SetConnectedState(false);
				LogsTools.AddErrorToFileWithInnerExceptions("Varya AskForFLUState " + Name + " ", exc);
			}
			return result;
		}

		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				// Input-specific log types come before the base ones.
				List<LogType> res = new List<LogType> { LogType.AlarmBegin, LogType.AlarmEnd, LogType.InputDisconnectedAlarm, LogType.InputConnectedTheft, LogType.DamageEnd, LogType.DamageBegin, LogType.SabotageBegin, LogType.OrderError, LogType.SabotageEnd };
				res.AddRange(base.PossibleLogTypes);
				return res;
			}
		}

		/// <summary>
		/// Accepts no commands; every order kind is ignored.
		/// </summary>
		internal override void DoCommand(Order order)
		{
		}

		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				List<Order> list = new List<Order>();
				list.AddRange(base.PossibleOrders);
				return list;
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				// Input states come before the base states.
				List<State> res = new List<State> { State.on, State.alarm, State.damage, State.sabotage };
				res.AddRange(base.PossibleStates);
				return res;
			}
		}

		/// <summary>
		/// Returns the same list object without filtering, so changes made by callers affect
		/// VaryaSNMPData.
		/// </summary>
		public List<ObvariaOID> VaryaOIDStates()
		{
			return VaryaSNMPData;
		}
	}
}
