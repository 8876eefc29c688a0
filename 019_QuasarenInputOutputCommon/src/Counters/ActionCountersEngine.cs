/*
 * Process-wide singleton that keeps the action counters, loads and saves them under "ACounters",
 * and passes changes on. On a server, a change is shown locally through the display engine and
 * queued as a value package. A background ValueSender thread drains that queue one item at a time,
 * while whole-list updates go out on a new thread. On a client, received list and value packages
 * update the local counters, matched by id and server IP, and refresh the display. displayEngine
 * starts null and must be set with ConnectToDisplayEngine before any display call. Queued values
 * are only sent once StartActionCountersList has run.
 */
using Quasaren.Common;
using Quasaren.Common.Base.Counters;
using Quasaren.Common.Base.Net;
using Quasaren.Common.Interfaces;
using Quasaren.Save;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;

namespace Quasaren.InputOutputCommon.Counters
{
	[Serializable]
	public class ActionCountersEngine : IActionCountersEngine, IServerClientCommunication, IConfigurationSave
	{
		/// <summary>
		/// singleton implementation prefix
		/// </summary>
		private static volatile ActionCountersEngine singleton;
		/// <summary>
		/// lock
		/// </summary>
		private static object syncRoot = new Object();
		/// <summary>
		/// connection to display data proceduras
		/// </summary>
		[NonSerialized]
		private  IActionCounterDisplayEngine displayEngine = null;
		/// <summary>
		/// last save time
		/// </summary>
		[NonSerialized]
		private DateTime lastSave;


		/// <summary>
		/// counters list
		/// </summary>
		private ActionCounters counters = new ActionCounters();
		public bool ResposeFromServerPresent = false;

        [NonSerialized]
        private Thread ThreadSender;

        [NonSerialized]
        [XmlIgnore]
        public SynchronizedCollection<ActionCounterValuePackage> PTSQUEUE= new System.Collections.Generic.SynchronizedCollection<ActionCounterValuePackage>();
        [NonSerialized]
        [XmlIgnore]
        public object lockForPTSQUEUE= new object();

        public ActionCountersEngine()
		{

		}


		/// <summary>
		/// SINGLETON
		/// </summary>
		/// <value>
		/// The instance.
		/// </value>
		public static ActionCountersEngine Instance
		{
			get
			{
				// Double-checked locking on the volatile field, so only one thread calls Load
				// while later reads skip the lock.
				if (singleton == null)
				{
					lock (syncRoot)
					{
						if (singleton == null)
							singleton = Load();
					}
				}
				return singleton;
			}
		}

		/// <summary>
		/// counters list
		/// </summary>
		/// <value>
		/// The counters.
		/// </value>
		public ActionCounters Counters
		{
			get { return counters; }
			set { counters = value; }
		}

		/// <summary>
		/// load list and executers from file
		/// </summary>
		/// <returns></returns>
		private static ActionCountersEngine Load()
		{
			ActionCountersEngine xec;
			// When nothing is stored, a new empty engine is created and saved at once, so the next
			// load finds it.
			SaveClass.Load("ACounters",out xec);

			if (xec == null)
			{
				xec = new ActionCountersEngine();
				Save(xec);
			}
			return xec;
		}
		/// <summary>
		/// save counters and executers to file
		/// </summary>
		/// <param name="ob">The ob.</param>
		private static void Save(ActionCountersEngine ob)
		{
			SaveClass.Save("ACounters", ob);
		}
		
		public void Save()
		{
			Save(this);
			LastSave = DateTime.Now;
		}

		private  DateTime LastSave
		{
			get 
			{
				return lastSave; 
			}
			set { lastSave = value; }
		}
		/// <summary>
		/// automatically save in some interval
		/// </summary>
		public void AutoSave()
		{
			// Saves only when more than 5 minutes have passed since the last Save. For example,
			// last save at 10:00, a call at 10:04 does nothing and a call at 10:06 saves. lastSave
			// starts at DateTime.MinValue, so the first call saves.
			if (LastSave.AddMinutes(5) < DateTime.Now) Save();
		}

		public void ConnectToDisplayEngine(IActionCounterDisplayEngine DisplayEngine)
		{
			displayEngine = DisplayEngine;
		}

		public bool SetCounterValue(int Id, int value)
		{
			// Only the first counter with this Id is changed. An unknown Id returns false and
			// nothing is sent or displayed.
			var c = Counters.List.FirstOrDefault(a => a.Id == Id);
			if (c != null)
			{
				c.SetValueManual(value);
				SendValueToClients(c);
				DisplayOnServer_AllCounters();
				return true;
			}
			return false;
		}

		public void RebuiltList(List<ActionCounter> newList)
		{
			// Blanks the current counters' displays before the list is replaced, so cameras of
			// counters that are dropped do not keep showing old text. It then updates, saves,
			// redraws and sends the new list.
			DisplayOnServer_AllCounters(Counters);
			Counters.UpdateList(newList, "");
			Save();
			DisplayOnServer_AllCounters();
			SendListToClients();
		}

		public void CounterExecute(int counterId, Common.Enums.InputOutput.ActionCounterOutputOperationType actionCounterOutputOperationType, int optionalParameter)
		{
			// An unknown counterId is ignored.
			var c = Counters.ReturnIfCounterExist(counterId);
			if(c!=null)
			{
				c.ExecuteSelectedAction(actionCounterOutputOperationType,optionalParameter);
				SendValueToClients(c);
				DisplayOnServer_Counter(c);
				// AutoSave rather than Save, so frequent executions write at most once every 5
				// minutes.
				AutoSave();
			}
		}

		#region Display
		public void DisplayOnServer_Counter(ActionCounter ac)
		{
			// Throws if no display engine has been connected. Only the callers that wrap this in a
			// try/catch absorb that.
			displayEngine.DisplayCounters(ac.CameraIdList,ac.CounterValueWithDescription,ac.Id.ToString());
		}
		public void DisplayOnServer_AllCounters()
		{
			try
			{
				foreach (var a in Counters.List)
					DisplayOnServer_Counter(a);
			}
			catch (Exception ex)
			{ }
		}
		/// <summary>
		/// Writes empty text for every counter in acs, which clears their display.
		/// </summary>
		private void DisplayOnServer_AllCounters(ActionCounters acs)
		{
			try
			{
				foreach (var a in acs.List)
					displayEngine.DisplayCounters(a.CameraIdList, "", a.Id.ToString());
			}
			catch (Exception ex)
			{
			}
		}
		#endregion
		

		#region SendActionCounters
		/// <summary>
		/// send list in ne thread
		/// </summary>
		public void SendListToClients()
		{
			// Sending happens only in server mode and when the server configuration has
			// ACountersSend set.
			if (!Root.IsClientMode)
			{
				if ((((IServer)Root.QuasarenServer).Configure as IQuasarenAditionalServerConfigure).ACountersSend)
				{
					try
					{
						ActionCountersListPackage acPackage = new ActionCountersListPackage();
						acPackage.ActionCounters = new ActionCounters(Counters);
						SendListToClientsAsThread(acPackage);
					}
					catch (Exception ex)
					{ }
				}
			}
		}
        private void SendListToClientsAsThread(ActionCountersListPackage acPackage)
        {
            // Each call starts its own thread, so the caller does not wait on the network. Two
            // quick calls may finish in either order.
            Thread th = new Thread(() => Root.QuasarenServer.SendActionCountersListUpdate(acPackage));
            th.Start();
        }
        public void SendValueToClients(ActionCounter ac)
		{
			if (!Root.IsClientMode)
			{
				if ((((IServer)Root.QuasarenServer).Configure as IQuasarenAditionalServerConfigure).ACountersSend)
				{
					try
					{
						// The value is only queued here. ValueSender does the actual sending.
						ActionCounterValuePackage E = new ActionCounterValuePackage(ac);
						if (PTSQUEUE != null)
							PTSQUEUE.Add(E);
					}
					catch (Exception ex)
					{
						ex.ToString();
					}

				}

			}
		}
        #endregion

        #region OnClientDisplayMethods
        private void DisplayOnClient_Counter(ActionCounterValuePackage counterValue,string ip)
		{
			// The display key is the counter id followed directly by the server IP, so equal ids
			// from different servers stay apart.
			displayEngine.DisplayCounterValueFromServer(counterValue.cameraIdList, counterValue.counterValueWithDescription, counterValue.quasarenId.ToString()+ip);
		}
		private void DisplayOnClient_AllCounters_Clear()
		{
			// Passes empty text and an empty key for each current counter to clear what was shown
			// before a list replacement.
			foreach (var a in counters.List)
				displayEngine.DisplayCounterValueFromServer(a.CameraIdList, "", "");

		}
		private void DisplayOnClient_AllCounters()
		{
			foreach (var a in counters.List)
				displayEngine.DisplayCounterValueFromServer(a.CameraIdList, a.CounterValueWithDescription, a.Id.ToString()+a.serverIp);

		}
        #endregion

        #region NetMethods
        public void ResiveValueFromServer(object o, string ip)
        {
            ActionCounterValuePackage actionCounterValuePackage = (ActionCounterValuePackage)o;
            UpdateActionCounterValue(actionCounterValuePackage, ip);
        }
        #region Reciving Value update 
        /// <summary>
        /// update values from server
        /// </summary>
        /// <param name="resived"></param>
        private void UpdateActionCounterValue(ActionCounterValuePackage resived,string ip)
		{
			if (Root.IsClientMode)
			{
				try
				{
					// Matches on both id and ServerIp, since a client can hold counters from
					// several servers. Packages for unknown counters are dropped.
					var kl = counters.List.FirstOrDefault(i => i.Id == resived.quasarenId && i.ServerIp == ip);
					if (kl != null)
					{
						kl.SetValueWithoutLog(resived.counterValue);
						DisplayOnClient_Counter(resived,ip);
					}
				}
				catch (Exception)
				{
				}
			}
		}
        #endregion

        #region Reciving lists updates
        public void ResiveListFromServer(object answer,string ip)
		{
			try
			{
				// A wrong type throws and the catch ends the method. A null package clears
				// ResposeFromServerPresent, then the following member access throws into the same
				// catch.
				var ACPack = (ActionCountersListPackage)answer;
				if (ACPack != null)
					ResposeFromServerPresent = true;
				else
					ResposeFromServerPresent = false;
				if (ACPack.ActionCounters != null)
				{
					if (Root.IsClientMode)
					{
						// Old displays are cleared before the list is replaced, then the new list
						// is drawn and saved.
						DisplayOnClient_AllCounters_Clear();
						var acs = ACPack.ActionCounters.List;
						counters.UpdateList(acs, ip);
						DisplayOnClient_AllCounters();
						Save();
					}
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// Runs forever on the sender thread, polling the queue and sending its head under
		/// lockForPTSQUEUE.
		/// </summary>
		public void ValueSender()
		{
			while (true)
			{
				// The queue can be null, for example after loading, so it is recreated here.
				if (PTSQUEUE == null) PTSQUEUE = new SynchronizedCollection<ActionCounterValuePackage>();
                if(PTSQUEUE != null)
                if (PTSQUEUE.Count>0)
                    {
						try
						{
							lock (lockForPTSQUEUE)
							{
								// Null entries are dropped without sending.
								if (PTSQUEUE[0] == null)
								{
									PTSQUEUE.RemoveAt(0);

								}
								else
								{
									// The item is removed only after the send returns. If the send
									// throws, the item stays and is retried on the next pass.
									Root.QuasarenServer.SendActionCountersValueUpdate(PTSQUEUE[0]);
									PTSQUEUE.RemoveAt(0);
								}

							}
						}
						catch
						{
							// While sends keep failing, the queue is emptied once it holds more
							// than 1000 items, which bounds its growth.
							if (PTSQUEUE != null)
								if (PTSQUEUE.Count > 1000)
									PTSQUEUE.Clear();
						}
				}
				// Sleeping 2 ms between passes keeps the loop from spinning on an empty queue.
				Thread.Sleep(2);
            }
        }

        public void StartActionCountersList()
        {
            if (!Root.IsClientMode)
			{
				lockForPTSQUEUE = new object();
				// A new sender starts only if none is alive, so repeated calls do not start extra
				// threads. As a background thread it does not keep the process running.
				if (ThreadSender == null || !ThreadSender.IsAlive)
				{
					ThreadSender = new Thread(ValueSender);
					ThreadSender.IsBackground = true;
					ThreadSender.Start();
				}
			}
        }



        /// <summary>
        /// answer a list request by sending the list to clients
        /// </summary>
        public void AnswerForListReqest()
        {
			SendListToClients();
        }
    }
}
