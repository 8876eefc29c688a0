/*
 * Tracks one expander module under a VARYA central unit, using the "FLExx_state" SNMP object,
 * where xx is ExpanderId written as two digits. The Kernel holds its connected, overvoltage,
 * undervoltage, wrong-serial and tamper states. A state value is decoded into an ObvariaFLEState
 * and each flag goes through SetElemState, which logs a begin or end entry only on a change the
 * Kernel accepts. A poll goes through the root VaryaCentralUnit and retries network errors up to
 * VaryaHelper.MaxAttempts. A voltage order reads "FLExx_voltage" once and logs the reading.
 * Failures call SetConnectedState(false), which walks the whole child subtree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvaria.Configuration;
using Obvaria.Events;
using Lextm.SharpSnmpLib;
using Calsavex.NIS.Common;
using Obvaria.Interfaces;
using System.Net.Sockets;
using Translation;
using Utilities;
using Logs.Enum;
using Obvaria.States;
using Lextm.SharpSnmpLib.Messaging;
using IntegrationsCommunication;
using IntegrationsCommunication.SNMP;
using Obvaria.Interfaces;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Expander module of a VARYA central unit. Its state comes either pushed through
	/// RaiseStateChanged or pulled through AskForFLEState, and connection loss is pushed down to
	/// every descendant that is an IObvariaElement.
	/// </summary>
	[Serializable]
	public class VaryaExpander : SystemElem, IObvariaElement, Varya.Interfaces.IVaryaElement, INotifyStateAndElement, IObvariaDevice, IUndeletableElement
	{
		/// <summary>
		/// Names the expander's SNMP objects through the "D2" format: 3 gives "FLE03_state",
		/// "FLE03_voltage" and "FLE03_current".
		/// </summary>
		public int ExpanderId { get; set; }
		public long VaryaDeviceId { get; set; }

		// IObvariaElement under its Obvaria names, for the callers that reach this element through it.
		long Obvaria.Interfaces.IObvariaElement.ObvariaDeviceId { get { return VaryaDeviceId; } set { VaryaDeviceId = value; } }
		Obvaria.Configuration.ObvariaElementType Obvaria.Interfaces.IObvariaElement.ObvariaElement { get { return VaryaElement; } set { VaryaElement = value; } }
		System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaSNMPData { get { return VaryaSNMPData; } set { VaryaSNMPData = value; } }
		System.Collections.Generic.List<Obvaria.Events.ObvariaOID> Obvaria.Interfaces.IObvariaElement.ObvariaOIDStates() { return VaryaOIDStates(); }
		public ObvariaElementType VaryaElement { get; set; }
		public int ExpanderType { get; set; }
		public string SerialNumber { get; set; }
		public int FluNumber { get; set; }
		public int Bypass { get; set; }

		#region
		/// <summary>
		/// OIDs assigned to this expander. GetVoltage searches it and VaryaOIDStates enumerates it
		/// without a null check, so it must be set before either runs.
		/// </summary>
		public List<ObvariaOID> VaryaSNMPData { get; set; }

		/// <summary>
		/// A new list is built on every get, so callers may modify it. XmlIgnore keeps it out of
		/// serialized configuration because it follows from ExpanderId.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public List<string> PossibleSNMPObjects
		{
			get
			{
				return new List<string>
				{
					string.Format("FLE{0}_state", ExpanderId.ToString("D2")),
					string.Format("FLE{0}_voltage", ExpanderId.ToString("D2")),
					string.Format("FLE{0}_current", ExpanderId.ToString("D2"))
				};
			}
		}

		#endregion

		/// <summary>
		/// Recomputed through AppObjects on every access, so each use of Inputs, Outputs, Relays or
		/// SetConnectedState walks the tree again.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public IList<AppObject> AllExpanderChildren { get { return GetAllExpanderChildren(Id); } }
		/// <summary>
		/// Depth-first walk. Each child is added before its own descendants, so for children B
		/// (with child D) and C the result is B, D, C.
		/// </summary>
		private List<AppObject> GetAllExpanderChildren(long parentId)
		{
			List<AppObject> allAppTypeChildren = new List<AppObject>();
			foreach (AppObject child in AppObjects.Instance.GetAppObjectsForParentId(parentId))
			{
				allAppTypeChildren.Add(child);
				allAppTypeChildren.AddRange(GetAllExpanderChildren(child.Id));
			}
			return allAppTypeChildren;
		}

		/// <summary>
		/// Filters the whole subtree, not just direct children, by concrete type. ToList takes a
		/// snapshot of the ids at the time of the call.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public IEnumerable<long> Inputs { get { return AllExpanderChildren.OfType<VaryaExpanderInput>().Select(x => x.Id).ToList(); } }
		[System.Xml.Serialization.XmlIgnore]
		public IEnumerable<long> Outputs { get { return AllExpanderChildren.OfType<VaryaExpanderOutput>().Select(x => x.Id).ToList(); } }
		[System.Xml.Serialization.XmlIgnore]
		public IEnumerable<long> Relays { get { return AllExpanderChildren.OfType<VaryaExpanderRelay>().Select(x => x.Id).ToList(); } }

		public VaryaExpander() : base() { }

		/// <summary>
		/// Handles a pushed SNMP result. Only the "FLExx_state" object is acted on; any other
		/// description is ignored. A missing response, null data or a value other than Integer32
		/// or SNMP Null throws, and the catch below marks this expander and all its children
		/// disconnected.
		/// </summary>
		public void RaiseStateChanged(ObvariaStateEvent e)
		{
			// Starts as Name so the error log still names the element when the failure comes
			// before the description is matched.
			string dataName = Name;
			try
			{
				// This check runs before the description match, so a null response for any object
				// of the device marks this expander disconnected.
				if (e.Response == null)
				{
					throw new Exception(dictionary.Instance["NoData"]);
				}
				{
					// Notifications for other objects and incomplete ones are ignored without any
					// state change.
					if (e.Request.Description == string.Format("FLE{0}_state", ExpanderId.ToString("D2")))
					{
						dataName = Name + e.Request.Description;
						if (e.IsComplete)
						{
							// Connected is set before the value is validated. A bad value then
							// throws, and the catch resets connected to false.
							Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(true));
							// Only the first variable is read. An empty response leaves every
							// state untouched.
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
								// An SNMP Null counts as 0.
								int res = (response.Data is Null) ? 0 : ((Integer32)response.Data).ToInt32();

								// Each decoded flag goes through SetElemState, so repeated
								// identical values write no extra log entries.
								var state = new ObvariaFLEState(res);
								if (state != null)
								{
									SetElemState(this, State.overvoltage, state.Overvoltage, LogType.Overvoltage, dictionary.Instance["Overvoltage"], LogType.OvervoltageEnd, dictionary.Instance["End of overvoltage"]);
									SetElemState(this, State.undervoltage, state.Undervoltage, LogType.Undervoltage, dictionary.Instance["Undervoltage"], LogType.UndervoltageEnd, dictionary.Instance["End of Undervoltage"]);
									SetElemState(this, State.wrongSerialNumber, state.SNNotOk, LogType.WrongSN, dictionary.Instance["WrongSerialNumber"], LogType.WrongSNRestored, dictionary.Instance["WrongSerialNumberRestored"]);
									
									// Both tamper flags fold into one tamper state: it is set when
									// either flag is on and cleared only when both are off.
									if (state.AccTamper || state.IrTamper)
									{
										SetElemState(this, State.tamper, true, LogType.Tamper, dictionary.Instance["Sabotage"], LogType.TamperEnd, dictionary.Instance["End of sabotage"]);
									}
									else
									{
										SetElemState(this, State.tamper, false, LogType.Tamper, dictionary.Instance["Sabotage"], LogType.TamperEnd, dictionary.Instance["End of sabotage"]);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Any failure, including a wrong data type, marks this expander and every
				// IObvariaElement in its subtree disconnected.
				SetConnectedState(false);
				LogsTools.AddErrorToFileWithInnerExceptions("Varya RaiseStateChanged error " + dataName + " ", exc);
			}
		}

		/// <summary>
		/// Polls the "FLExx_state" object synchronously. Returns a default ObvariaFLEState when the
		/// root is not a VaryaCentralUnit or the reply has no variable. Returns null after a
		/// non-network error.
		/// </summary>
		public ObvariaFLEState AskForFLEState()
		{
			ObvariaFLEState result = new ObvariaFLEState();
			try
			{
				AppObject ao = AppObjects.Instance.FindRoot(this);
				if ((ao != null) && (ao is VaryaCentralUnit))
				{
					string comment = "";
					// The request list is built once and reused for every attempt.
					List<Variable> l = (ao as VaryaCentralUnit).GetVariableDeviceStateByPattern(string.Format("FLE{0}_state", ExpanderId.ToString("D2")), this);
					int attempts = 0;
					// Assume MaxAttempts is 3. Network errors on tries 1 and 2 sleep
					// AskStateTimeout and retry, and a third one is thrown. A non-network error
					// sleeps once and returns null at once, without logging.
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
							// Setting attempts to MaxAttempts ends the loop after this pass.
							// Success marks the subtree connected before the value is checked, so
							// a bad value flips it back through the catch.
							attempts = VaryaHelper.MaxAttempts;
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
									if (!(var.Data is Integer32) && !(var.Data is Null))
									{
										string name = dictionary.Instance["UnknownDataType"];
										Type t = var.Data.GetType();
										if (t != null)
										{
											name = t.Name;
										}
										throw new Exception(dictionary.Instance["UnexpectedDataType"] + ". " + dictionary.Instance["Expected data type"] + ": Integer32 " + dictionary.Instance["Received data type"] + ": " + name);
									}
									result = new ObvariaFLEState((var.Data is Null) ? 0 : ((Integer32)var.Data).ToInt32());
								}
							}
						}
					}
				}
			}
			catch (SocketException exc)
			{
				// Socket and SNMP timeout exceptions, including one thrown after the last network
				// retry, reach the caller without disconnecting or logging here.
				throw exc;
			}
			catch (Lextm.SharpSnmpLib.Messaging.TimeoutException exc2)
			{
				throw exc2;
			}
			catch (Exception exc)
			{
				// Any other exception gives null, marks the subtree disconnected and writes a file
				// log.
				result = null;
				SetConnectedState(false);
				LogsTools.AddErrorToFileWithInnerExceptions("Varya AskForFLEState " + Name + " ", exc);
			}
			return result;
		}

		/// <summary>
		/// Compares HasActive(s) with val first. On a change, a true return from Kernel.SetState
		/// adds a begin log (val true) or an end log (val false). With no change the state is
		/// written again without a log. Example: overvoltage inactive and val true logs
		/// Overvoltage; a repeated true logs nothing.
		/// </summary>
		public void SetElemState(AppObject ao, State s, bool val, LogType begin, string beginText, LogType end, string endText)
		{
			if (HasActive(s) != val)
			{
				if (Kernel.Instance.SetState(ao, s, val))
				{
					AddLog(ao, val, begin, beginText, end, endText);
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

		/// <summary>
		/// Sets this expander first, then every descendant at any depth that implements
		/// IObvariaElement. AllExpanderChildren already holds the nested children, so each is
		/// reached directly.
		/// </summary>
		public void SetConnectedState(bool val)
		{
			Kernel.Instance.SetState(this, State.connected, Tools.BoolToInt(val));
			foreach (AppObject child in AllExpanderChildren)
			{
				if (child is IObvariaElement)
				{
					(child as IObvariaElement).SetConnectedState(val);
				}
			}
		}

		public event EventHandler<ObvariaStateEvent> OnStateChanged;

		public event EventHandler OnEventChanged;


		/// <summary>
		/// Copies the identity fields from the JSON expander; the name and parent go to SystemElem.
		/// </summary>
		public VaryaExpander(string name, long parentId, VaryaJSONExpander jsonExpander)
			: base(name, parentId)
		{
			ExpanderId = jsonExpander.ExpanderId;
			ExpanderType = jsonExpander.ExpanderType;
			SerialNumber = jsonExpander.ExpanderSerialNumber;
			this.Bypass = jsonExpander.Bypass;
		}

		/// <summary>
		/// Base log types plus the expander's voltage, serial, damage, tamper and sabotage types,
		/// built fresh per call.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				List<LogType> res = new List<LogType>();
				res.AddRange(base.PossibleLogTypes);
				res.Add(LogType.Overvoltage);
				res.Add(LogType.Undervoltage);
				res.Add(LogType.OvervoltageEnd);
				res.Add(LogType.Voltage);
				res.Add(LogType.UndervoltageEnd);
				res.Add(LogType.WrongSN);
				res.Add(LogType.WrongSNRestored);
				res.Add(LogType.DamageBegin);
				res.Add(LogType.DamageEnd);
				res.Add(LogType.Tamper);
				res.Add(LogType.TamperEnd);
				res.Add(LogType.OrderError);
				res.Add(LogType.SabotageBegin);
				res.Add(LogType.SabotageEnd);
				return res;
			}
		}

		/// <summary>
		/// The voltage order is listed before the base orders.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<Order> PossibleOrders
		{
			get
			{
				List<Order> list = new List<Order> { new Order(OrderKind.voltage) };
				list.AddRange(base.PossibleOrders);
				return list;
			}
		}

		/// <summary>
		/// Only the voltage order is handled. Other kinds do nothing here and are not passed to the
		/// base.
		/// </summary>
		internal override void DoCommand(Order order)
		{
			if (order.Kind == OrderKind.voltage)
			{
				GetVoltage();
			}
		}

		private void GetVoltage()
		{
			try
			{
				// Takes the first OID described as "FLExx_voltage". With none, an OrderError log
				// is written instead of sending a request.
				ObvariaOID o = VaryaSNMPData.Where(x => x.Description == string.Format("FLE{0}_voltage", ExpanderId.ToString("D2"))).FirstOrDefault();
				if (o != null)
				{
					// Climbs ParentId links until a VaryaCentralUnit is reached, because the
					// expander may sit deeper than directly under it.
					AppObject parent = AppObjects.Instance.GetAppObjectById(ParentId);
					while (!(parent is VaryaCentralUnit))//ищем VARYA V-IC2 в дереве
					{
						parent = AppObjects.Instance.GetAppObjectById((parent as SystemElem).ParentId);
					}
					if (parent != null)
					{
						string comment = Name + o.Description;
						SNMPResponse response = (parent as VaryaCentralUnit).SendMessage((parent as VaryaCentralUnit).GetVariableDeviceStateByPattern(o.Description, this), comment);
						if (response.HasError)
						{
							// Any error, network or not, is thrown once with no retry and ends as
							// an OrderError log in the catch.
							throw response.ErrorException;
						}
						else
						{
							if ((response.Data != null) && (response.Data.Any()))
							{
								Variable var = response.Data.FirstOrDefault();
								if (var != null)
								{
									if (var.Data == null)
									{
										throw new Exception(dictionary.Instance["NoData"]);
									}
									// Unlike the state reads, an SNMP Null is rejected here.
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
									int res = ((Integer32)var.Data).ToInt32();
									// The raw integer is logged with a mV label; for example,
									// 12000 gives the translated "Voltage" followed by ": 12000
									// mV".
									string comm = dictionary.Instance["Voltage"] + ": " + res.ToString() + " mV";
									DeviceLog log = new DeviceLog(LogType.Voltage, this, Name, comm, DateTime.Now, true);
									Kernel.Instance.AddLog(log);
								}
							}
						}
					}
				}
				else
				{
					DeviceLog log = new DeviceLog(LogType.OrderError, this, Name, dictionary.Instance["No event assigned"], DateTime.Now, true);
					Kernel.Instance.AddLog(log);
					LogsTools.AddLogToFile("VaryaExpander Voltage error " + Name + " " + dictionary.Instance["No event assigned"]);
				}
			}
			catch (Exception exc)
			{
				// Failures give an OrderError device log with the short message and a file log
				// with the full one. The connected state is not touched.
				DeviceLog log = new DeviceLog(LogType.OrderError, this, Name, dictionary.Instance["Error"] + " " + VaryaHelper.GetShortExceptionMessage(exc), DateTime.Now, true);
				Kernel.Instance.AddLog(log);
				LogsTools.AddErrorToFileWithInnerExceptions("Error on get voltage " + Name + " " + VaryaHelper.GetFullExceptionMessage(exc) + " ", exc);
			}
		}

		/// <summary>
		/// Drops alarmProgram from the base states and adds the expander's six voltage, serial,
		/// tamper, damage and sabotage states.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				List<State> res = new List<State>();
				res.AddRange(base.PossibleStates);
				res.Remove(State.alarmProgram);
				res.Add(State.undervoltage);
				res.Add(State.overvoltage);
				res.Add(State.wrongSerialNumber);
				res.Add(State.tamper);
				res.Add(State.damage);
				res.Add(State.sabotage);
				return res;
			}
		}

		/// <summary>
		/// Keeps every entry described as "FLExx_state", in order and including duplicates. Voltage
		/// and current entries are left out.
		/// </summary>
		public List<ObvariaOID> VaryaOIDStates()
		{
			List<ObvariaOID> res = new List<ObvariaOID>();
			foreach (ObvariaOID oid in VaryaSNMPData)
			{
				if (oid.Description == string.Format("FLE{0}_state", ExpanderId.ToString("D2")))
				{
					res.Add(oid);
				}
			}
			return res;
		}

		public string OID { get; set; }

		public string DeviceType { get; set; }
	}

}
