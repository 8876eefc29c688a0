// Stand-in for Lextm.SharpSnmpLib (not served by the registry): the trap receiver. A Listener
// holds one UDP binding per local endpoint; each binding also keeps the agents assigned to it,
// so a trap's sender can be mapped back to a device id.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Lextm.SharpSnmpLib.Messaging
{
    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(IPEndPoint sender, ISnmpMessage message)
        {
            Sender = sender;
            Message = message;
        }

        public IPEndPoint Sender { get; private set; }

        public ISnmpMessage Message { get; private set; }
    }

    public sealed class ExceptionRaisedEventArgs : EventArgs
    {
        public ExceptionRaisedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    /// <summary>
    /// Handlers added to the Listener are added to each of its bindings, so the sender of an
    /// event is the binding that received the trap.
    /// </summary>
    public sealed class Listener
    {
        private readonly List<ListenerBinding> _bindings = new List<ListenerBinding>();
        private EventHandler<MessageReceivedEventArgs> _messageReceived;
        private EventHandler<ExceptionRaisedEventArgs> _exceptionRaised;

        public event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add
            {
                lock (_bindings)
                {
                    _messageReceived += value;
                    _bindings.ForEach(b => b.MessageReceived += value);
                }
            }
            remove
            {
                lock (_bindings)
                {
                    _messageReceived -= value;
                    _bindings.ForEach(b => b.MessageReceived -= value);
                }
            }
        }

        public event EventHandler<ExceptionRaisedEventArgs> ExceptionRaised
        {
            add
            {
                lock (_bindings)
                {
                    _exceptionRaised += value;
                    _bindings.ForEach(b => b.ExceptionRaised += value);
                }
            }
            remove
            {
                lock (_bindings)
                {
                    _exceptionRaised -= value;
                    _bindings.ForEach(b => b.ExceptionRaised -= value);
                }
            }
        }

        /// <summary>A copy, so callers may add or remove bindings while they walk it.</summary>
        public IList<ListenerBinding> Bindings
        {
            get
            {
                lock (_bindings)
                {
                    return _bindings.ToList();
                }
            }
        }

        /// <summary>An endpoint that is already bound is not added twice.</summary>
        public void AddBinding(IPEndPoint endpoint)
        {
            lock (_bindings)
            {
                if (_bindings.Any(b => b.Endpoint.Equals(endpoint)))
                {
                    return;
                }
                var binding = new ListenerBinding(endpoint);
                binding.MessageReceived += _messageReceived;
                binding.ExceptionRaised += _exceptionRaised;
                _bindings.Add(binding);
            }
        }

        public void RemoveBinding(IPEndPoint endpoint)
        {
            lock (_bindings)
            {
                foreach (ListenerBinding binding in _bindings.Where(b => b.Endpoint.Equals(endpoint)).ToList())
                {
                    binding.Stop();
                    _bindings.Remove(binding);
                }
            }
        }

        public void ClearBindings()
        {
            lock (_bindings)
            {
                _bindings.ForEach(b => b.Stop());
                _bindings.Clear();
            }
        }

        /// <summary>Opens every binding; the first that cannot bind its port throws.</summary>
        public void Start()
        {
            foreach (ListenerBinding binding in Bindings)
            {
                binding.Start();
            }
        }

        public Task StartAsync()
        {
            return Task.Run(() => Start());
        }

        public void Stop()
        {
            foreach (ListenerBinding binding in Bindings)
            {
                binding.Stop();
            }
        }
    }

    public sealed class ListenerBinding
    {
        private UdpClient _socket;

        internal ListenerBinding(IPEndPoint endpoint)
        {
            Endpoint = endpoint;
            SyncRoot = new object();
            AssignedDevices = new ConcurrentDictionary<string, long>();
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        public event EventHandler<ExceptionRaisedEventArgs> ExceptionRaised;

        public IPEndPoint Endpoint { get; private set; }

        public bool IsActive { get; private set; }

        public object SyncRoot { get; private set; }

        /// <summary>Agent endpoint (IPEndPoint.ToString()) to device id.</summary>
        public ConcurrentDictionary<string, long> AssignedDevices { get; private set; }

        public void AddTrapDevice(IPEndPoint agent, long deviceId)
        {
            AssignedDevices[agent.ToString()] = deviceId;
        }

        public void RemoveTrapDevice(IPEndPoint agent)
        {
            long removed;
            AssignedDevices.TryRemove(agent.ToString(), out removed);
        }

        /// <summary>
        /// The device assigned to the sender's endpoint; traps usually leave the agent from
        /// another port than the agent port, so the sender's address alone is tried next.
        /// -1 when no device is assigned.
        /// </summary>
        public long GetDeviceIdByEndoint(IPEndPoint sender)
        {
            long id;
            if (AssignedDevices.TryGetValue(sender.ToString(), out id))
            {
                return id;
            }
            foreach (KeyValuePair<string, long> device in AssignedDevices)
            {
                int colon = device.Key.LastIndexOf(':');
                IPAddress address;
                if (colon > 0 && IPAddress.TryParse(device.Key.Substring(0, colon), out address) && address.Equals(sender.Address))
                {
                    return device.Value;
                }
            }
            return -1;
        }

        public void Start()
        {
            lock (SyncRoot)
            {
                if (IsActive)
                {
                    return;
                }
                _socket = new UdpClient(Endpoint);
                IsActive = true;
                UdpClient socket = _socket;
                new Thread(() => Receive(socket)) { IsBackground = true, Name = "SNMP trap " + Endpoint }.Start();
            }
        }

        public void Stop()
        {
            lock (SyncRoot)
            {
                if (!IsActive)
                {
                    return;
                }
                IsActive = false;
                _socket.Close();
                _socket = null;
            }
        }

        private void Receive(UdpClient socket)
        {
            while (true)
            {
                IPEndPoint sender = null;
                byte[] buffer;
                try
                {
                    buffer = socket.Receive(ref sender);
                }
                catch (Exception) when (socket != _socket)
                {
                    return;
                }
                catch (Exception ex)
                {
                    ExceptionRaised?.Invoke(this, new ExceptionRaisedEventArgs(ex));
                    continue;
                }
                try
                {
                    ISnmpMessage message = MessageFactory.Parse(buffer, buffer.Length);
                    MessageReceived?.Invoke(this, new MessageReceivedEventArgs(sender, message));
                }
                catch (Exception ex)
                {
                    ExceptionRaised?.Invoke(this, new ExceptionRaisedEventArgs(ex));
                }
            }
        }
    }
}
