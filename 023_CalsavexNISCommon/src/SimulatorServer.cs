/*
 * Keeps a TCP link to an external simulator process, exchanging binary-serialized MessageSim
 * requests and replies. It mirrors the states the simulator reports onto this object and its child
 * objects. ForceConnect opens the link and has the simulator confirm its type with a checkType
 * exchange. It then marks the object connected and starts a background thread that sends the
 * current states of this object and its children and applies the changed states returned, pausing
 * 200 ms between rounds. Commands and child-list requests use the same SendAndRead path, which
 * holds a shared lock so each request is paired with its own reply on the single stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Utilities.Communication;

namespace Calsavex.NIS.Common
{    
    /// <summary>
    /// The socket, stream, formatter and lock fields are marked NonSerialized, so a deserialized
    /// copy starts with them null; the formatter and lock are recreated on first use, and the
    /// socket only by a new ForceConnect.
    /// </summary>
    [Serializable]
    public class SimulatorServer : SystemIP, IUpdateConfiguration
    {
        [NonSerialized]
        [IgnoreDataMember]
        TcpClient myClient = null;
        [NonSerialized]
        [IgnoreDataMember]
        NetworkStream myStreamNetwork = null;
        /// <summary>
        /// Replaced on each polling round; SetChangedState searches it to find the child a reported
        /// change belongs to.
        /// </summary>
        protected List<AppObject> listChildren = null;
        [NonSerialized]
        BinaryFormatter bf = null;
        [NonSerialized]
        [IgnoreDataMember]
        object sendReadLock = null;

        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Free;
        }
        
        public string simulatorType { get; set; }

        #region IUpdateConfiguration

        public bool IsAfterActualisation { get; set; }

        #endregion

        /// <summary>
        /// Limits connect-failure logging to one entry per run of failures; reset to true after a
        /// connection passes the type check.
        /// </summary>
        bool writeToLog = true;

        public SimulatorServer()
            : base()
        {            
            listChildren = new List<AppObject>();
        }

        public SimulatorServer(string name, string ip, int port, string type)
            : base(name, ip, port)
        {
            simulatorType = type;
            listChildren = new List<AppObject>();
        }
        #region Properties

        [Serializable]
        public enum SimulatorType
        {
            KD,
            CCTV,
            SSWIN,
            PPOZ,
            V1000
        }

        #endregion

        #region Ovveride Methods

        protected override bool ForceConnect()
        {
            bool ret = false;
            try
            {
                TcpClientWithAttempts client = new TcpClientWithAttempts(IP, Port, 1);
                myClient = client.Connect();
                if (myClient != null && myClient.Connected)
                {
                    myStreamNetwork = myClient.GetStream();
                    // If the simulator refuses the type or nothing is read back, the socket stays
                    // open but the connected state is not set, so the result depends on what
                    // IsConnected already reports.
                    if (CheckTypeAndSendId())
                    {
                        KernelFactory.Instance.SetState(this, State.connected, true);
                        writeToLog = true;
                        // The poller loops while IsConnected holds, so the connected state is set
                        // before the thread starts.
                        StartAskingForSatets();
                    }                    
                }
                if (!IsConnected)
                {
                    return ret;
                }
                ret = true;
            }
            catch (Exception ex)
            {
                if (writeToLog)
                {
                    Utilities.LogsTools.AddLogToFile("Simulator.ForceConnect :" + ex.Message);
                    writeToLog = false;
                }
            }
            return ret;
        }

        private bool CheckTypeAndSendId()
        {
            bool ret = false;
            // The request carries this object's Id and simulatorType. A null reply gives false; a
            // reply whose Value is not a bool makes the cast throw, which ForceConnect catches and
            // logs.
            MessageSim msgSim = SendAndRead(new MessageSim(MessageTypeSim.checkType, new TypeSimulator(Id, simulatorType)));

            if (msgSim != null)
            {
                ret = (bool)msgSim.Value;
            }
            return ret;
        }

        private void StartAskingForSatets()
        {
            Thread thr = new Thread(new ThreadStart(AskForState));
            // A background thread does not keep the process alive on exit.
            thr.IsBackground = true;
            thr.Start();
        }
        /// <summary>
        /// Each round reloads the children from AppObjects, so children configured after connecting
        /// are included, then exchanges states; an exception only ends that round, and polling
        /// continues after the pause.
        /// </summary>
        private void AskForState()
        {
            while (IsConnected)
            {
                try
                {
                    /*---Uaktualnienie dzieci*/
                    listChildren = AppObjects.Instance.GetAllChildrenForParentId(Id);

                    /*---Wysy³anie i pobranie stanów + zmiana stanu*/
                    GetAndSetStates(listChildren);                    
                }
                catch (Exception ex)
                {
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// The list always holds at least this object's own entry, so the changeState request is
        /// sent on every round.
        /// </summary>
        public virtual void GetAndSetStates(List<AppObject> listChildren)
        {
            List<IdAndStateTable> list = GetListStateTable(listChildren);
            if ((list != null && list.Count > 0))
            {
                MessageSim msg = SendAndRead(new MessageSim(MessageTypeSim.changeState, list));
                if (msg != null && msg.Value != null)
                {
                    SetState(msg);
                }
            }
        }

        /// <summary>
        /// This object comes first, then the children in list order; two children give three
        /// entries.
        /// </summary>
        private List<IdAndStateTable> GetListStateTable(List<AppObject> listChildren)
        {
            List<IdAndStateTable> list = new List<IdAndStateTable>();
            list.Add(new IdAndStateTable(this.Id, this.States));
            if (listChildren != null && listChildren.Count > 0)
            {                
                foreach (AppObject appObject in listChildren)
                {                    
                    list.Add(new IdAndStateTable(appObject.Id, appObject.States));
                }
            }
            return list;
        }
        
        protected void SetState(MessageSim response)
        {  
            // Only a reply whose Value is a List<ChangeStateSim> is applied; any other payload is
            // ignored.
            List<ChangeStateSim> listChangedStateSim = response.Value as List<ChangeStateSim>;
            
            if (listChangedStateSim != null && listChangedStateSim.Count > 0)
            {
                SetChangedState(listChangedStateSim);
            }
        }

        /// <summary>
        /// Each change is matched by IdSim to this object or to a child from the latest poll, and
        /// unmatched ids are skipped. Changes for an object that is not connected are dropped
        /// unless they are the connected state itself, so a reconnect still gets through.
        /// </summary>
        private void SetChangedState(List<ChangeStateSim> listChangedStateSim)
        {
            foreach (ChangeStateSim changedState in listChangedStateSim)
            {
                AppObject app = null;
                if (Id == changedState.IdSim)
                {
                    app = this;
                }
                else
                {
                    app = listChildren.FirstOrDefault(x => x.Id == changedState.IdSim);
                }
                if (app != null)
                {
                    if (app.IsConnected || changedState.State == State.connected)
                    {
                        // Taken before SetState because that call changes the stored value. No
                        // alarm is raised when the stored value is negative and the new one is 0,
                        // for example a state at -1 reported as 0 is set silently.
                        bool isInformation = (app.States[changedState.State] < 0 && changedState.Val == 0) ? false : true;
                        // An alarm is raised only when KernelFactory returns true for the update.
                        if (KernelFactory.Instance.SetState(app, changedState.State, changedState.Val))
                        {
                            //do PPOZa wchodz¹ alarm i alarm program na raz
                            if (changedState.State == State.alarmProgram && app.States[State.alarm] == Tools.BoolToInt(true))
                            {
                                isInformation = false;
                            }
                            if (isInformation)
                            {
                                SimulatorAlarmHelper.GenerateAlarm(app, changedState.State, changedState.Val);
                            }
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// The simulator's reply carries the resulting state changes, which are applied at once
        /// instead of waiting for the next poll.
        /// </summary>
        protected void DoCommandSim(long id, State state, bool val)
        {
            ChangeStateSim data = new ChangeStateSim(id, state, Tools.BoolToInt(val));
            MessageSim msg = SendAndRead(new MessageSim(MessageTypeSim.doCommand, data));
            if (msg != null && msg.Value != null)
            {
                SetState(msg);
            }
        }

        /// <summary>
        /// Only the Ids are sent, all with the same state and value, in one doCommands message.
        /// </summary>
        protected void DoCommandSim<T>(List<T> listAppObject, State state, bool val) where T: AppObject
        {
            List<long> ids = new List<long>();

            foreach (T element in listAppObject) 
            {
                ids.Add(element.Id);
            }

            ChangeStateSimList data = new ChangeStateSimList(ids, state, Tools.BoolToInt(val));
            MessageSim msg = SendAndRead(new MessageSim(MessageTypeSim.doCommands, data));
            if (msg != null && msg.Value != null)
            {
                SetState(msg);
            }
        }

        public bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter, ref bool isActive, ref string message)
        {
            return new SimulatorConfigurationUpdater(newElements, progressReporter, this.Id, this).Update(ref isActive, ref message);            
        }

        /// <summary>
        /// A failed read leaves the empty list; a reply with any other payload than a
        /// List&lt;AppObject&gt; yields null.
        /// </summary>
        public List<AppObject> UpdateChildrenSim()
        {
            List<AppObject> list = new List<AppObject>();
            MessageSim msg = SendAndRead(new MessageSim(MessageTypeSim.getList, new TypeSimulator(Id, simulatorType)));
            if (msg != null)
            {
                list = SetIdFromTorlaren(msg.Value as List<AppObject>);
            }            
            return list;
        }

        /// <summary>
        /// Objects with no existing counterpart get a new Id from KernelFactory, changed in place.
        /// Parent-type objects record their simulator Id in simParentId and a parent number in
        /// torlarenParentId. A later ILogicalChild whose LogicalParentID equals simParentId is
        /// re-pointed to that number. Both variables carry over between items, so a child must
        /// follow its parent in the list. Each renumbering is reported back as old Id, new Id and
        /// the new parent, or -1 when the child was not re-pointed.
        /// </summary>
        private List<AppObject> SetIdFromTorlaren(List<AppObject> list)
        {
            List<IdsSimTorlarenParent> listIdsSimTorlarenParent = new List<IdsSimTorlarenParent>();
            if (list != null)
            {                
                long torlarenParentId = -1;
                long simParentId = -1;
                bool isSimParent = false;
                
                foreach (AppObject appObject in list)
                {                    
                    isSimParent = false;
                    AppObject minAppObj = AppObjects.Instance.GetAppObjectById(appObject.Id);

                    // The condition uses &&: an object whose Id exists with only a different name,
                    // or only a different type, is left unchanged and not reported.
                    if (minAppObj == null || (minAppObj.Name != appObject.Name && appObject.GetType() != minAppObj.GetType()))
                    {
                        long idTemp = appObject.Id;
                        long idRandom = KernelFactory.GetNewId();
                        appObject.Id = idRandom;
                        AppObject obj = appObject as AppObject;

                        if (obj is Partition || obj is GalaxyDCMModule || obj is GalaxyKeypad || obj is Hartmann || obj is KaDeControlerBase || obj is KaDeInuptGroupD ||
                            obj is KaDeOutputGroupD || obj is KantechServer || obj is KantechRestServer || obj is KaDeCentral || obj is KaDeControlerSim || obj is PPOZZoneSim || obj is StentofonNode)
                        {
                            simParentId = idTemp;
                            if (obj is KaDeControlerBase || obj is KaDeInuptGroupD || obj is KaDeOutputGroupD || obj is KantechServer || obj is KantechRestServer || obj is KaDeCentral || obj is KaDeControlerSim ||
                                obj is PPOZZoneSim)
                            {
                                // For these types the parent number is the new Id just assigned;
                                // the branches below use the device's own number instead.
                                torlarenParentId = appObject.Id;
                            }
                            else if (obj is Partition)
                            {
                                torlarenParentId = (appObject as Partition).PartitionNb;
                            }
                            else if (obj is GalaxyDCMModule)
                            {
                                torlarenParentId = (appObject as GalaxyDCMModule).ModuleNb;
                            }
                            else if (obj is GalaxyKeypad)
                            {
                                torlarenParentId = (appObject as GalaxyKeypad).KeypadNb;
                            }
                            else if (obj is Hartmann)
                            {
                                torlarenParentId = (appObject as Hartmann).HartmannNb;
                            }
                            else if (obj is StentofonNode)
                            {
                                torlarenParentId = (appObject as StentofonNode).Nb;
                            }
                        }
                        else if ( appObject is ILogicalChild)
                        {
                            if (((ILogicalChild)appObject).LogicalParentID == simParentId)
                            {
                                ((ILogicalChild)appObject).LogicalParentID = torlarenParentId;
                                isSimParent = true;
                            }
                        }
                        IdsSimTorlarenParent idsSimTorlarenParent = new IdsSimTorlarenParent(idTemp, idRandom, isSimParent ? torlarenParentId : -1L);
                        listIdsSimTorlarenParent.Add(idsSimTorlarenParent);
                    }
                }
            }
            if (listIdsSimTorlarenParent != null && listIdsSimTorlarenParent.Count > 0)
            {
                // The message is sent under the shared lock but no reply is read here.
                lock (LazyInitializer.EnsureInitialized(ref sendReadLock))
                {
                    SendMessage(new MessageSim(MessageTypeSim.setIdFromTorlaren, listIdsSimTorlarenParent));
                }
            }
            return list;
        }
        #endregion

        #region helpers
        /// <summary>
        /// The result takes three forms. It is null when the send succeeded but the read failed,
        /// and an empty MessageSim when the send failed. It is also an empty MessageSim after
        /// Disconnect when the client is not connected. Callers therefore check both the message
        /// and its Value.
        /// </summary>
        protected MessageSim SendAndRead(MessageSim msg)
        {
            if (bf == null)
            {
                // The formatter is given a MessageSimBinder as its type binder, and is created
                // here so a deserialized instance also gets one.
                bf = new BinaryFormatter { Binder = new MessageSimBinder() };
            }

            MessageSim rMsg = new MessageSim();
            if (myClient != null && myClient.Connected)
            {
                lock (LazyInitializer.EnsureInitialized(ref sendReadLock))
                {
                    if (SendMessage(msg))
                    {
                        rMsg = ReadMessage();
                    }
                }
            }
            else
            {
                Disconnect();
            }
            return rMsg;
        }

        private bool SendMessage(MessageSim msg)
        {
            bool ret = false;
            if (myStreamNetwork != null && myStreamNetwork.CanWrite)
            {
                try
                {
                    MemoryStream ms = new MemoryStream();
                    bf.Serialize(ms, msg);
                    ms.Seek(0, SeekOrigin.Begin);
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // data, so only ms.Length bytes are written.
                    Byte[] M = ms.GetBuffer();

                    myStreamNetwork.Write(M, 0, (int)ms.Length);
                    myStreamNetwork.Flush();
                    ret = true;
                }
                catch (Exception ex)
                {
                    Utilities.LogsTools.AddLogToFile("SimulatoServer.SendMessage: " + ex.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// Blocks until a message arrives. A deserialized object that is not a MessageSim is
        /// returned as null by the as cast.
        /// </summary>
        public MessageSim ReadMessage()
        {
            MessageSim msg = new MessageSim();
            try
            {
                if (myStreamNetwork != null && myStreamNetwork.CanRead)
                {
                    // The formatter reads exactly one whole message from the stream, however it
                    // arrives.
                    object retMsg = bf.Deserialize(myStreamNetwork);
                    return retMsg as MessageSim;
                }
            }
            catch (Exception ex)
            {
                // The rest of a message that could not be read would spoil the next read, so the
                // link is closed and the next send finds it disconnected.
                if (myClient != null)
                {
                    myClient.Close();
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// The socket and stream are closed before the connected state is cleared, then the base
        /// class's disconnect runs.
        /// </summary>
        public override bool Disconnect()
        {
            if (myClient != null)
            {
                myClient.Close();
            }
            if (myStreamNetwork != null)
            {
                myStreamNetwork.Close();
            }
            KernelFactory.Instance.SetState(this, State.connected, false);
            return base.Disconnect();
        }

        public override bool SetState(State state, int val)
        {
            // The connected flag before the change. Only a real change of connected, for example
            // true to false, raises an alarm for this object and pushes the same value to every
            // child, and each child alarms only when its own update returns true.
            bool isEquals = this.IsConnected;
            bool ret = base.SetState(state, val);
            if (ret && state == State.connected && Tools.IntToBool(val) != isEquals)
            {
                SimulatorAlarmHelper.GenerateAlarm(this, State.connected, val);

                List<AppObject> children = AppObjects.Instance.GetAllChildrenForParentId(Id);
                if (children != null)
                {
                    foreach (AppObject child in children)
                    {
                        if (KernelFactory.Instance.SetState(child, State.connected, val))
                        {
                            SimulatorAlarmHelper.GenerateAlarm(child, State.connected, val);
                        }
                    }
                }
            }            
            return ret;
        }

        /// <summary>
        /// Objects match only with the exact same runtime type and the same Id; a subclass instance
        /// with the same Id does not match.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            if (objectToCompare.GetType() == this.GetType())
            {
                return (objectToCompare.Id == this.Id);
            }
            else
            {
                return false;
            }
        }
    }
}
