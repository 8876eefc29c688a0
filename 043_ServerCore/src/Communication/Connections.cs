using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Encryption;
using DorsaTor.Essential;
using Utilities;
using Utilities.Communication;
using Utilities.Enums;

namespace Server.Core.Communication
{
    /// <summary>
    /// The client port of the server (SingletonServerSetting.Port): it logs each connection in and
    /// keeps one Client per logged-in station, through which the kernel's messages go out.
    /// </summary>
    public class Connections : IClients
    {
        private static readonly Lazy<Connections> s_instance = new Lazy<Connections>(() => new Connections());

        private readonly object _syncRoot = new object();
        private readonly List<Client> _clients = new List<Client>();
        private TcpListener _listener;
        private TcpListener _updateListener;

        private Connections()
        {
        }

        public static Connections Instance => s_instance.Value;

        /// <summary>
        /// The logged-in stations.
        /// </summary>
        internal IEnumerable<Client> Clients
        {
            get { lock (_syncRoot) { return _clients.ToList(); } }
        }

        /// <summary>
        /// Logs each connection to the client port in; beside it, the update port serves the
        /// stations that must first download the server's version (ClientUpdaterBase).
        /// </summary>
        public void StartListener()
        {
            lock (_syncRoot)
            {
                if (_listener != null)
                    return;
                _listener = Listen(SingletonServerSetting.Instance.Port, Login);
                _updateListener = Listen(Kernel.UpdatingPort, tcp => new UpdateConnection().Serve(tcp));
            }
        }

        /// <summary>
        /// Listens on both IPv6 and IPv4 and serves each new connection on its own thread.
        /// </summary>
        private static TcpListener Listen(int port, Action<TcpClient> serve)
        {
            var listener = new TcpListener(IPAddress.IPv6Any, port);
            listener.Server.DualMode = true;
            listener.Start();
            var thread = new Thread(() => AcceptConnections(listener, serve)) { IsBackground = true, Name = "Connections " + port };
            thread.Start();
            return listener;
        }

        private static void AcceptConnections(TcpListener listener, Action<TcpClient> serve)
        {
            try
            {
                while (true)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => serve(tcp));
                }
            }
            catch (SocketException)
            {
                // Stop closes the listener, which ends the accept loop here.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>
        /// The first message must be the login request, sent unencrypted. The answer goes back
        /// unencrypted too; after an accepted login the session uses the client's encryption.
        /// </summary>
        private void Login(TcpClient tcp)
        {
            try
            {
                var stream = new TcpStream(tcp);
                Message request = stream.ReadMessage(false);
                var packet = request != null && request.Type == MessageType.loginRequest ? request.Value as LoginRequestPacket : null;
                if (packet == null)
                {
                    tcp.Close();
                    return;
                }

                LoginResult result = CheckLogin(packet, out UserWithHisGroup userWithHisGroup);
                if (result != LoginResult.Ok)
                {
                    new Client().RefuseLogin(stream, packet.Login, result);
                    return;
                }

                var client = new Client(packet.Login) { IntegrationType = packet.ClientType };
                stream.SetEncryptor(packet.encryption);
                client.ConnectionLost += OnConnectionLost;
                client.Logouted += (s, e) => Remove((Client)s);
                client.IdleChanged += OnIdleChanged;
                lock (_syncRoot)
                {
                    _clients.Add(client);
                }
                client.LogInAndActivate(stream, userWithHisGroup);
                // An expired password must be changed before the operator goes on.
                if (!client.CurrentLoggedUser.ValidatePasswordDuration(DateTime.Now))
                {
                    client.PasswordChangePending = true;
                    client.CurrentLoggedUser.PasswordChangePending = true;
                    client.Send(MessageType.MsgPasswordExpired, client.CurrentLoggedUser, PriorityQueue.High);
                }
            }
            catch (Exception ex)
            {
                LogsTools.AddErrorToFileWithInnerExceptions("Connections.Login", ex);
                tcp.Close();
            }
        }

        private LoginResult CheckLogin(LoginRequestPacket packet, out UserWithHisGroup userWithHisGroup)
        {
            userWithHisGroup = null;
            if (Kernel.Instance.Torlaren?.ServerState == TorlarenServerState.RestoringBackup)
                return LoginResult.RestoringBackup;
            if (TorlarenLicense.keyPolicy == null)
                return LoginResult.NotInitialized;
            if (packet.Version != Kernel.Version)
                return LoginResult.DifferentVersion;

            EncryptionBase serverEncryption = EncryptionSettings.Instance.actualEncryption;
            EncryptionBase clientEncryption = packet.encryption ?? new EncryptionBase();
            if (serverEncryption.GetType() != clientEncryption.GetType())
                return LoginResult.EncryptionConfigurationError;
            if (serverEncryption is SymmetricAlgorithm serverKey && clientEncryption is SymmetricAlgorithm clientKey
                && (serverKey.PasswordKey != clientKey.PasswordKey || serverKey.PasswordIV != clientKey.PasswordIV || serverKey.KeySize != clientKey.KeySize))
                return LoginResult.EncryptionKeyError;

            userWithHisGroup = GroupsWithUsers.Instance.FindUser(packet.Login, packet.EncodedPass);
            if (userWithHisGroup == null)
                return LoginResult.BadLoginOrPassword;
            if (Clients.Count() >= TorlarenLicense.keyPolicy.ClientsNumber)
                return LoginResult.ExceedLimitLicense;
            return LoginResult.Ok;
        }

        /// <summary>
        /// A station locked or unlocked for idleness: the lock is logged and the triggers on the
        /// operator's idleness run.
        /// </summary>
        private void OnIdleChanged(object sender, bool locked)
        {
            var client = (Client)sender;
            client.IsLocked = locked;
            ActionTriggers.Instance.OnUserIdleChange(client.CurrentLoggedUser.Id, locked);
        }

        private void OnConnectionLost(object sender, EventArgs e)
        {
            Remove((Client)sender);
        }

        private void Remove(Client client)
        {
            lock (_syncRoot)
            {
                _clients.Remove(client);
            }
        }

        private IEnumerable<Client> ReadyClients => Clients.Where(c => c.ReadyToReceive);

        /// <summary>
        /// All ready stations for All; the group's or the operator's stations by TargetId; for
        /// Source, the station the command came from.
        /// </summary>
        private IEnumerable<Client> ReadyClientsFor(OperatorTarget target, long targetId, object source)
        {
            switch (target)
            {
                case OperatorTarget.Group:
                    return ReadyClients.Where(c => c.CurrentLoggedUser.GroupId == targetId);
                case OperatorTarget.Operator:
                    return ReadyClients.Where(c => c.CurrentLoggedUser.Id == targetId);
                case OperatorTarget.Source:
                    return ReadyClients.Where(c => ReferenceEquals(c, source));
                default:
                    return ReadyClients;
            }
        }

        public void SendToAll(MessageType msgType, object value)
        {
            foreach (var client in ReadyClients)
            {
                client.Send(msgType, value);
            }
        }

        public void SendToTarget(MessageType msgType, object value, CommandTargetItem target, object source)
        {
            foreach (var client in ReadyClientsFor(target.Target, target.TargetId, source))
            {
                client.Send(msgType, value);
            }
        }

        public void SendLog(Log l)
        {
            foreach (var client in ReadyClients)
            {
                client.SendLog(l);
            }
        }

        public void SendLogForTarget(Log l, CommandTargetItem target, object source)
        {
            foreach (var client in ReadyClientsFor(target.Target, target.TargetId, source))
            {
                client.SendLog(l);
            }
        }

        public void SendApplicationCommand(ApplicationReaction applicationReaction, object source)
        {
            foreach (var client in ReadyClientsFor(applicationReaction.OperatorTarget, applicationReaction.TargetId, source))
            {
                client.Send(MessageType.MsgApplicationReaction, applicationReaction, PriorityQueue.High);
            }
        }

        /// <summary>
        /// Reloads every station's user and group from the user store and sends them to it; a
        /// station whose user is gone gets nothing, and one whose password was changed is logged
        /// out.
        /// </summary>
        public void UpdateLoggedUserForAll()
        {
            foreach (var client in Clients)
            {
                var user = GroupsWithUsers.Instance.ObtainAllUsers().FirstOrDefault(u => u.Id == client.CurrentLoggedUser.Id);
                var group = GroupsWithUsers.Instance.LGroupsWithUsersList.FirstOrDefault(g => g.Users.Contains(user));
                if (user == null || group == null)
                    continue;
                if (user.EncodedPass != client.CurrentLoggedUser.EncodedPass)
                {
                    client.Send(MessageType.logoutDuePasswordChange, null, PriorityQueue.High);
                    continue;
                }
                var userWithHisGroup = new UserWithHisGroup(user, group);
                client.CurrentLoggedUser.Load(userWithHisGroup);
                client.Send(MessageType.MsgUpdateLoggedUser, userWithHisGroup);
            }
        }

        /// <summary>
        /// True while a station's Kantech element refresh is running.
        /// </summary>
        public bool CheckIfActualisation()
        {
            return Clients.Any(c => c.actualiseKantechThread != null || c.actualiseKantechRestThread != null);
        }

        public void Stop()
        {
            lock (_syncRoot)
            {
                _listener?.Stop();
                _listener = null;
                _updateListener?.Stop();
                _updateListener = null;
            }
            foreach (var client in Clients)
            {
                client.ConnectionLost -= OnConnectionLost;
                client.Close();
                Remove(client);
            }
        }
    }
}
