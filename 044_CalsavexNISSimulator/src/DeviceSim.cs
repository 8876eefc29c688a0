using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Calsavex.NIS.Common;
using Utilities;

namespace Calsavex.NIS.Simulator
{
    /// <summary>
    /// A simulated panel, the base of the *CentralInSim classes. While it listens on its port, the
    /// server's SimulatorServer device of the same type connects to it and sends raw BinaryFormatter
    /// MessageSim objects, one per read; the panel answers each from its own states and those of
    /// the elements below it in DeviceSims. The server knows the panel under its own id, which
    /// checkType gives; the elements keep the ids the server gave them on import
    /// (setIdFromTorlaren).
    /// </summary>
    [Serializable]
    public class DeviceSim : SystemElem, ISimulator
    {
        [NonSerialized]
        private TcpListener listener;
        [NonSerialized]
        private long serverId;

        public DeviceSim()
        {
            ListStateValueDouble = new List<StateValueDouble>();
        }

        /// <summary>
        /// A panel hangs at the root of the tree (parent id 0).
        /// </summary>
        public DeviceSim(string name, string ip, int port, string type)
            : base(name, 0)
        {
            IP = ip;
            Port = port;
            simulatorType = type;
            ListStateValueDouble = new List<StateValueDouble>();
        }

        #region Properties

        public string IP { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// A SimulatorServer.SimulatorType name; the server's device must name the same.
        /// </summary>
        public string simulatorType { get; set; }

        /// <summary>
        /// While set, every state that has an interval (ListStateValueDouble, in seconds) on the
        /// panel or an element below it is toggled on that interval.
        /// </summary>
        public bool IsAutomaticChangeState { get; set; }

        public List<StateValueDouble> ListStateValueDouble { get; set; }

        private List<AppObject> Elements => DeviceSims.Instance.GetElementsBelow(this);

        #endregion

        #region Listening

        public void StartListening()
        {
            try
            {
                // An empty or unreadable IP listens on every address.
                IPAddress address;
                listener = new TcpListener(IPAddress.TryParse(IP, out address) ? address : IPAddress.Any, Port);
                listener.Start();
            }
            catch (SocketException ex)
            {
                listener = null;
                LogsTools.AddLogToFile("DeviceSim " + Name + " cannot listen on port " + Port + ": " + ex.Message);
                return;
            }
            new Thread(Listen) { IsBackground = true }.Start();
            new Thread(ChangeStatesAutomatically) { IsBackground = true }.Start();
        }

        public void Disconnect()
        {
            listener?.Stop();
            listener = null;
        }

        private void Listen()
        {
            var current = listener;
            try
            {
                while (true)
                {
                    var client = current.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // Disconnect stops the listener, which ends the wait for a connection.
            }
        }

        private void Serve(TcpClient client)
        {
            var formatter = new BinaryFormatter { Binder = new MessageSimBinder() };
            bool accepted = false;
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var buffer = new byte[client.ReceiveBufferSize];
                    int read;
                    while (listener != null && (read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        var request = (MessageSim)formatter.Deserialize(new MemoryStream(buffer, 0, read));
                        var answer = Answer(request);
                        if (answer == null)
                        {
                            continue;
                        }
                        var message = new MemoryStream();
                        formatter.Serialize(message, answer);
                        stream.Write(message.ToArray(), 0, (int)message.Length);
                        if (request.Type == MessageTypeSim.checkType)
                        {
                            // A server of another type is refused and let go.
                            accepted = (bool)answer.Value;
                            if (!accepted)
                            {
                                break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogsTools.AddLogToFile("DeviceSim " + Name + ": " + ex.Message);
                }
            }
            if (accepted)
            {
                SetConnected(false);
            }
        }

        #endregion

        #region Answers

        /// <summary>
        /// The answer to one request of the server; null for setIdFromTorlaren, which has none.
        /// </summary>
        private MessageSim Answer(MessageSim request)
        {
            switch (request.Type)
            {
                case MessageTypeSim.checkType:
                    var type = (TypeSimulator)request.Value;
                    bool sameType = type.TypeSim == simulatorType;
                    if (sameType)
                    {
                        serverId = type.ParentIdSim;
                        SetConnected(true);
                    }
                    return new MessageSim(request.Type, sameType);
                case MessageTypeSim.getList:
                    return new MessageSim(request.Type, GetElementsForServer(((TypeSimulator)request.Value).ParentIdSim));
                case MessageTypeSim.setIdFromTorlaren:
                    SetIdsFromTorlaren((List<IdsSimTorlarenParent>)request.Value);
                    return null;
                case MessageTypeSim.changeState:
                    return new MessageSim(request.Type, GetChangedStates((List<IdAndStateTable>)request.Value));
                case MessageTypeSim.changeValue:
                    return new MessageSim(request.Type, GetValues((List<ChangeStateAnalogInputSim>)request.Value));
                case MessageTypeSim.doCommand:
                    var command = (ChangeStateSim)request.Value;
                    return new MessageSim(request.Type, DoCommand(new List<long> { command.IdSim }, command.State, command.Val));
                case MessageTypeSim.doCommands:
                    var commands = (ChangeStateSimList)request.Value;
                    return new MessageSim(request.Type, DoCommand(commands.IdSimList, commands.State, commands.Val));
                default:
                    return new MessageSim(request.Type, null);
            }
        }

        /// <summary>
        /// The panel under the server's id, or the element with that id.
        /// </summary>
        private AppObject Find(long id)
        {
            return id == serverId ? this : Elements.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Copies of the elements, those directly below the panel under the server's device.
        /// </summary>
        private List<AppObject> GetElementsForServer(long parentId)
        {
            var elements = Cloner.CloneBinary(Elements);
            foreach (var element in elements.OfType<SystemElem>().Where(x => x.ParentId == Id))
            {
                element.ParentId = parentId;
            }
            return elements;
        }

        /// <summary>
        /// The server gave new ids to the elements whose ids it already used; the elements below
        /// follow their parent, and a logical child takes its new logical parent.
        /// </summary>
        private void SetIdsFromTorlaren(List<IdsSimTorlarenParent> ids)
        {
            var elements = Elements;
            foreach (var id in ids)
            {
                var element = elements.FirstOrDefault(x => x.Id == id.IdSim);
                if (element == null)
                {
                    continue;
                }
                foreach (var child in elements.OfType<SystemElem>().Where(x => x.ParentId == id.IdSim))
                {
                    child.ParentId = id.IdTorlaren;
                }
                element.Id = id.IdTorlaren;
                if (id.IdParent != -1 && element is ILogicalChild logicalChild)
                {
                    logicalChild.LogicalParentID = id.IdParent;
                }
            }
        }

        /// <summary>
        /// Every state the simulator holds that differs from the server's (a state the server never
        /// set counts as 0), under the server's ids.
        /// </summary>
        private List<ChangeStateSim> GetChangedStates(List<IdAndStateTable> serverStates)
        {
            var changes = new List<ChangeStateSim>();
            foreach (var serverElement in serverStates)
            {
                var element = Find(serverElement.Id);
                if (element == null)
                {
                    continue;
                }
                foreach (var pair in element.States.Where(x => x.Value >= 0 && x.Value != Math.Max(0, serverElement.StateTable[x.Key])))
                {
                    changes.Add(new ChangeStateSim(serverElement.Id, pair.Key, pair.Value));
                }
            }
            return changes;
        }

        private List<ChangeStateAnalogInputSim> GetValues(List<ChangeStateAnalogInputSim> requested)
        {
            return requested.Select(x => Find(x.IdSim)).OfType<LANControllerAnalogInputSim>()
                .Select(x => new ChangeStateAnalogInputSim(x.Id, x.Value)).ToList();
        }

        /// <summary>
        /// Sets the state on each element found and reports it back.
        /// </summary>
        private List<ChangeStateSim> DoCommand(List<long> ids, State state, int val)
        {
            var changes = new List<ChangeStateSim>();
            foreach (var id in ids)
            {
                var element = Find(id);
                if (element != null)
                {
                    element.SetState(state, val);
                    changes.Add(new ChangeStateSim(id, state, val));
                }
            }
            return changes;
        }

        /// <summary>
        /// The panel and its elements are connected while a server of its type is.
        /// </summary>
        private void SetConnected(bool connected)
        {
            SetState(State.connected, Tools.BoolToInt(connected));
            foreach (var element in Elements)
            {
                element.SetState(State.connected, Tools.BoolToInt(connected));
            }
        }

        #endregion

        private void ChangeStatesAutomatically()
        {
            var due = new Dictionary<string, DateTime>();
            while (listener != null)
            {
                Thread.Sleep(1000);
                if (!IsAutomaticChangeState)
                {
                    continue;
                }
                foreach (var element in Elements.Prepend(this))
                {
                    var intervals = (element as ISimulator)?.ListStateValueDouble ?? new List<StateValueDouble>();
                    foreach (var interval in intervals.Where(x => x.ValueDouble > 0))
                    {
                        string key = element.Id + "/" + interval.Key;
                        DateTime time;
                        if (!due.TryGetValue(key, out time))
                        {
                            time = due[key] = DateTime.Now.AddSeconds(interval.ValueDouble);
                        }
                        if (DateTime.Now >= time)
                        {
                            element.SetStateInSim(interval.Key, Tools.BoolToInt(!element.HasActive(interval.Key)));
                            due[key] = DateTime.Now.AddSeconds(interval.ValueDouble);
                        }
                    }
                }
            }
        }
    }
}
