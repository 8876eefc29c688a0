/*
 * Builds the application objects for one SAIK server from its REST data and appends them to
 * NewElements. Update first checks that the server is connected, then GetAllElements fetches
 * devices, keys and event types in that order and stops at the first failure. Personnel is then
 * refreshed, and Build turns each device JSON item into a typed device, followed by the keys whose
 * DeviceId matches it. The devices, keys and errorMsg fields carry state between these steps, so
 * Build must run only after GetAllElements has filled both lists.
 */
using IntegrationsCommunication.REST.Saik.JsonDto;
using Logs.Enum;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;

namespace Calsavex.NIS.Common.Saik
{
	public class SaikConfigurationUpdater : DeviceConfigurationUpdater
	{
		SaikServer Server;
		/// <summary>
		/// Shared failure text: GetDevices, GetKeysFromApi and ActualiseEventTypes may each set it,
		/// and Update hands it back as the message when fetching fails.
		/// </summary>
		private string errorMsg = "";
		private List<SaikJsonDeviceItem> devices = new List<SaikJsonDeviceItem>();
		private List<SaikJsonKeyItem> keys = new List<SaikJsonKeyItem>();

		public SaikConfigurationUpdater(
			List<AppObject> newElements, progressReportDel progressReporter, SaikServer server)
		: base(newElements, progressReporter, server.Id)
		{
			Server = server;
		}

		/// <summary>
		/// List of saik devices
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		private bool GetDevices(ref List<SaikJsonDeviceItem> list)
		{
			// The list is replaced with an empty one first, so a missing connection or token
			// leaves no stale devices behind; in those cases errorMsg is not touched.
			list = new List<SaikJsonDeviceItem>();
			bool res = false;
			if (Server.Communication != null)
			{
				// A login token is required; with no login response or an empty token the call
				// returns false without contacting the server.
				if (Server.loginResp != null && !string.IsNullOrEmpty(Server.loginResp.Token))
				{
					var devs = Server.Communication.GetDevices(Server.loginResp.Token);
					if (devs != null)
					{
						if (!devs.HasError)
						{
							res = true;
							list = devs.ResultData;
							LogsTools.AddLogToFile("Get Devices ok ", Server.Name, false);
						}
						else
						{
							errorMsg = devs.ErrorMessage;
							LogsTools.AddLogToFile($"Get Devices error {errorMsg}", Server.Name, false);
						}
					}
				}
			}
			else
			{
				res = false;
			}

			return res;
		}

		/// <summary>
		/// Gets Time Zones for server
		/// </summary>
		private void GetTimeZones()
		{
			if (Server != null)
			{
				Server.ActualiseTimezones(ref errorMsg);
			}
		}

		/// <summary>
		/// Gets all data
		/// </summary>
		/// <returns></returns>
		private bool GetAllElements()
		{
			// Devices are fetched first; if that fails, keys and event types are not requested.
			if (!GetDevices(ref devices))
			{
				return false;
			}

			// GetKeysFromApi writes errorMsg through an out parameter, so any text from the device
			// step is replaced here.
			if (!Server.GetKeysFromApi(ref keys, out errorMsg))
			{
				return false;
			}

			// The result of refreshing event types is not checked, so this method returns true
			// once devices and keys have loaded.
			Server.ActualiseEventTypes(ref errorMsg);
			return true;
		}

		/// <summary>
		/// Makes SAIK device from json dto element
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private SaikDevice MakeDevice(SaikJsonDeviceItem item)
		{
			SaikDevice res = null;
			// DeviceType is compared against the enum cast to long; any type not listed falls
			// through to a plain SaikDevice, so every item produces an object.
			if (item.DeviceType == (long)SaikDeviceType.DISPENSER)
			{
				res = new SaikAlarmStation(item.Name, Server.Id, item);
			}
			else if (item.DeviceType == (long)SaikDeviceType.DEPOSITOR)
			{
				res = new SaikDepositorDevice(item.Name, Server.Id, item);
			}
			else if (item.DeviceType == (long)SaikDeviceType.RELAY_DEVICE)
			{
				res = new SaikRelayDevice(item.Name, Server.Id, item);
			}
			else if (item.DeviceType == (long)SaikDeviceType.TV_SIGNAL_DEVICE)
			{
				res = new SaikTVDevice(item.Name, Server.Id, item);
			}
			else if (item.DeviceType == (long)SaikDeviceType.SOFT)
			{
				res = new SaikSoftDevice(item.Name, Server.Id, item);
			}
			else if (item.DeviceType == (long)SaikDeviceType.KEYS_CONTROLLERS)
			{
				res = new SaikController(item.Name, Server.Id, item);
			}
			else if (item.DeviceType == (long)SaikDeviceType.OMNIMASTER ||
					 item.DeviceType == (long)SaikDeviceType.TOUCH_SCREEN)
			{
				res = new SaikServerDevice(item.Name, Server.Id, item);
			}
			else
			{
				res = new SaikDevice(item.Name, Server.Id, item);
			}

			return res;
		}

		/// <summary>
		/// Makes object from key dto element
		/// </summary>
		/// <param name="item"> json object</param>
		/// <param name="parent">parent object</param>
		/// <returns></returns>
		private AppObject MakeChildDevice(SaikJsonKeyItem item, long parent)
		{
			AppObject res = null;
			//keys
			if (item.KeyType == (long)enSaikKeyType.KEY ||
				item.KeyType == (long)enSaikKeyType.INTELLIREGISTER)
			{
				res = new SaikKey(item.Name, parent, item);
			}
			//container
			else if (item.KeyType == (long)enSaikKeyType.CONTAINER)
			{
				res = new SaikContainer(item.Name, parent, item);
			}
			else if (item.KeyType == (long)enSaikKeyType.RELAY)
			{
				res = new SaikRelay(item.Name, parent, item);
			}
			//box
			else if (item.KeyType == (long)enSaikKeyType.BOX)
			{
				res = new SaikBox(item.Name, parent, item);
			}
			else if (item.KeyType == (long)enSaikKeyType.INSERT)
			{
				res = new SaikInsert(item.Name, parent, item);
			}
			//boxKey
			else if (item.KeyType == (long)enSaikKeyType.BOX_KEY)
			{
				res = new SaikBoxKey(item.Name, parent, item);
			}
			//boxContainer
			else if (item.KeyType == (long)enSaikKeyType.BOX_CONTAINER)
			{
				res = new SaikBoxContainer(item.Name, parent, item);
			}
			else if (item.KeyType == (long)enSaikKeyType.DOORS)
			{
				res = new SaikACDoor(item.Name, parent, item);
			}
			else if (item.KeyType == (long)enSaikKeyType.TRANSPORT_TUBE)
			{
				res = new SaikTube(item.Name, parent, item);
			}
			else if (item.KeyType == (long)enSaikKeyType.TAG)
			{
				res = new SaikTag(item.Name, parent, item);
			}
			else
			{
				res = new SaikDeviceChild(item.Name, parent, item);
			}

			return res;
		}

		/// <summary>
		/// Builds all elements
		/// </summary>
		private void Build()
		{
			// Each device is added before its keys, so a parent always comes before its children
			// in NewElements. Every device scans the whole key list. For example, with devices 5
			// and 7 and keys for 5, 5 and 9, the order is device 5, key, key, device 7, and the
			// key for 9 is dropped.
			if (devices.Any())
			{
				foreach (var item in devices)
				{
					if (item != null)
					{
						var dev = MakeDevice(item);
						if (dev != null)
						{
							NewElements.Add(dev);
							if (keys.Any())
							{
								foreach (var key in keys)
								{
									if (key.DeviceId == item.DeviceId)
									{
										// Children are parented to the new object's Id, not to the
										// SAIK DeviceId used for matching.
										var keyChild = MakeChildDevice(key, dev.Id);
										if (keyChild != null)
										{
											NewElements.Add(keyChild);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets all elements
		/// </summary>
		/// <param name="isActive"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public override bool Update(ref bool isActive, ref string message)
		{
			if (Server != null)
			{
				try
				{
					if (Server.IsConnected)
					{
						if (GetAllElements())
						{
							// Personnel is refreshed only after devices and keys have loaded, and
							// before Build creates the objects.
							var pers = new SaikPersonnelInfo();
							pers.ServerId = Server.Id;
							Server.ActualisePersonnel(out pers);
							Build();
							return true;
						}
						else
						{
							// The message is set only when fetching fails; if the server is not
							// connected, Update returns false and the message is left unchanged.
							message = errorMsg;
							return false;
						}
					}
				}
				catch (Exception ex)
				{
					// Any exception is logged with the server name and reported as false; the
					// message is not set in this case.
					LogsTools.AddErrorToFileWithInnerExceptions("Saik " + Server.Name + " Actualise configuration error ", ex);
					return false;
				}
			}

			return false;
		}
	}
}
