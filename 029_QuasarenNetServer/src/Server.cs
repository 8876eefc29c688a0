/*
 * Base TCP server: Open starts a background listener thread that accepts connections and a
 * background cleaning thread that prunes sessions every 100 ms. Each accepted TcpClient is parked
 * in clientsWaiting and handled on its own thread, which applies the capacity and firewall checks
 * and then asks the subclass for a session through CreateSession. A session goes either straight
 * into sesionsList or into sesionsWaiting until NotifyIsLogged promotes it, possibly evicting the
 * lowest-ordered active session. The three lists are shared between threads and guarded by
 * lock(this). The configuration is loaded from and saved to an XML file named after the
 * configuration type.
 */
using Quasaren.Common.Base.Net;
using Quasaren.Common.Static;
using System;
using Quasaren.Net.Server.Configure;
using Quasaren.Common;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Save;
using System.Collections.Generic;
using Quasaren.Common.Interfaces;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Reflection;
using System.Linq;

namespace Quasaren.Net.Server
{
    /// <summary>
    /// Proste fasady udostępniajace interfejsy IServer i IServerSession
    /// Zapewnia odpowiedzialność za asynchroniczne odbieranie połaczeń i zarządzanie nimi
    /// </summary>
    public abstract class Server : IServer
    {
        /// <summary>
        /// Runs before any instance exists, so CleanList, IpFiltringTest and the address-list
        /// methods always find Root.Firewall set, unless something else assigns it first.
        /// </summary>
        static Server()
        {
            if (Root.Firewall == null)
                Root.Firewall = Quasaren.Net.Firewall.Firewall.Instance;
        }

        /// <summary>
        /// Filled lazily by the Configure getter from GetDefaultConfig, or replaced by LoadConfig.
        /// </summary>
        protected ServerConfigure configure;

        /// <summary>
        /// Składnik przyjmujacy połączenia
        /// </summary>
        protected TcpListener listner;
        private Thread thrListner;
        private Thread thrCleaning;
        /// <summary>
        /// Set true once the TcpListener is created and cleared by Close; the accept loop polls it
        /// every 10 ms so it can return.
        /// </summary>
        private bool listnerProcedureWhile = false;
        /// <summary>
        /// Close stops the cleaning thread by aborting it rather than by clearing this flag.
        /// </summary>
        private bool cleaningProcedureWhile = false;

        /// <summary>
        /// Pobierz domyślna konfigurację
        /// </summary>
        protected abstract ServerConfigure GetDefaultConfig();
        public abstract string ServerType { get; }

        /// <summary>
        /// Zapisz Konfigurację
        /// </summary>
        public bool SaveConfig()
        {
            // Going through Configure means a default configuration is created and written if none
            // was loaded yet.
            string fileName = GetConfigFilePath();
            return SaveClass.SaveAsXML(fileName, Configure, false);
        }

        public bool LoadConfig()
        {
            string fileName = GetConfigFilePath();

            // LoadFromXML is generic, so it is found by its (string, Type[]) signature and closed
            // over the runtime type of the current configuration; a subclass configuration is
            // therefore read back as its own type.
            MethodInfo load = typeof(SaveClass).GetMethod("LoadFromXML", new Type[] { typeof(string), typeof(System.Type[]) });
            MethodInfo executable = load.MakeGenericMethod(Configure.GetType());
            // A null result, or one that is not a ServerConfigure, keeps the current configuration
            // and returns false.
            ServerConfigure result = executable.Invoke(null, new object[] { fileName, null }) as ServerConfigure;
            if (result != null)
            {
                Configure = result;
                return true;
            }
            return false;
        }

        protected virtual string GetConfigName()
        {
            // Uses the runtime type name, so a configuration of type FooConfig maps to
            // FooConfig.xml in the configuration directory.
            return Configure.GetType().Name; 
        }

        /// <summary>
        /// Pobieranie nazwy pliku z konfigurację
        /// </summary>
        public string GetConfigFilePath()
        {
            return Path.Combine(Paths.ConfigurationDirectory, GetConfigName() + ".xml");
        }
        /// <summary>
        /// Konfiguracja
        /// </summary>
        public virtual ServerConfigure Configure
        {
            get
            {
                if (configure == null)
                    configure = GetDefaultConfig();
                return configure;
            }
            protected set
            {
                configure = value;
            }
        }

        public event EventHandler ServerRunSuccess;
        public event EventHandler ServerRunFailed;
        public event EventHandler ServerStopped;

        /// <summary>
        /// Czy jest dostepne wolne miejsce na serwerze na nowe połączenie
        /// </summary>
        public virtual bool IsFreeSession
        {
            get
            {
                if (sesionsList == null)
                    return false;
                // Counts only active sessions, not waiting ones: with a limit of 10 and 9 active
                // sessions a slot is still free.
                return sesionsList.Count < MaxClientsCount;
            }
        }

        /// <summary>
        /// Procedura poprzedzająca usuwanie klienta
        /// </summary>
        protected virtual void CleaningProcedureInput()
        {
            // Waiting sessions are pruned first, then active ones. Export sessions are left out of
            // the limit, e.g. with a limit of 5, 7 sessions of which 2 export gives 5 and nothing
            // is trimmed, while 8 gives 6 and triggers trimming.
            CleanList(sesionsWaiting);

            CleanList(sesionsList);
            int exportSessionCount = sesionsList.Where(x => x is IVideoExportSession).Count();
            if(MaxClientsCount < (sesionsList.Count - exportSessionCount))
            {
                RemoveLowestPrioritySessions();
            }
        }

        protected void CleanList(List<IServerSession> sessions)
        {
            if (sessions == null)
                return;

            // A break-after value of 0 or less turns off the maximum lifetime check; the
            // keep-alive check applies to every session.
            int time = Root.Firewall.GetBreakConnectionAfter();
            int keepAliveTime = Root.Firewall.GetKeepAliveConnection();

            // Sessions are collected first and removed after the loop, because RemoveSession
            // changes the same list being indexed. A session matching several tests is added
            // several times, so RemoveSession runs once per match.
            List<IServerSession> sessionToRemove = new List<IServerSession>();

            for (int i = 0; i < sessions.Count; i++)
            {
                IServerSession ss = sessions[i];
                if (ss.LastRecivingFrame.AddSeconds(keepAliveTime) < DateTime.Now)
                {
                    sessionToRemove.Add(ss);
                }
                if(i < sessions.Count)
                {
                    if(ss.IsDead)
                    {
                        sessionToRemove.Add(ss);
                    }
                }
                if (time > 0)
                {
                    if(i < sessions.Count)
                    {
                        // Example: connected at 10:00:00 with a limit of 3600 s, the session is
                        // dropped on the first pass after 11:00:00.
                        if (ss.ConnectionStamp.AddSeconds(time) < DateTime.Now)
                        {
                            sessionToRemove.Add(ss);
                        }
                    }
                }
            }

            sessionToRemove.ForEach((s) => { RemoveSession(s); });
        }

        protected virtual void RemoveLowestPrioritySessions()
        {
            // Monitor locks are reentrant, so callers that already hold lock(this) can call this.
            lock (this)
            {
                if ((sesionsList.Count - MaxClientsCount) > 0)
                {
                    List<IServerSession> sorted = GetSortedSessions();
                    // Trims from the end of the sorted list, which holds no export sessions, until
                    // it is down to the limit; e.g. a limit of 3 and 5 sorted sessions removes the
                    // last two. A null entry stops the loop.
                    while (sorted.Count - MaxClientsCount > 0)
                    {
                        IServerSession last = sorted.Last();
                        if (last != null)
                        {
                            sorted.Remove(last);
                            RemoveSession(last);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        protected List<IServerSession> GetSortedSessions()
        {
            // A snapshot taken under the lock, so callers can iterate it while the live list
            // changes.
            List<IServerSession> clone = new List<IServerSession>();
            bool cloneComparable = true;
            lock (this)
            {
                foreach (IServerSession ses in sesionsList)
                {
                    if (ses is IVideoExportSession)
                    {
                        continue;
                    }
                    clone.Add(ses);
                    if (!(ses is IComparable))
                    {
                        cloneComparable = false;
                    }
                }
            }
            // The list is sorted only when every non-export session implements IComparable;
            // otherwise the list order is kept and "last" simply means the most recently added.
            if (cloneComparable)
                clone.Sort();
            return clone;
        }

        private void CleaningProcedure()
        {
            cleaningProcedureWhile = true;
            // Each pass runs under lock(this), and exceptions are swallowed so that one failing
            // session does not end the cleaning thread.
            while (cleaningProcedureWhile)
            {
                lock (this)
                {
                    try
                    {
                        CleaningProcedureInput();
                    }
                    catch { }
                }
                Thread.Sleep(100);
            }
        }

        public bool IpFiltringTest(IPEndPoint address)
        {
            
            // A rejected address is logged before false is returned; callers then close the
            // connection.
            bool isPassIpTest = Root.Firewall.TestIpAddress(address.Address);
            if (!isPassIpTest)
                Root.LogSystemObject.AddLogApplication(address.Address.ToString() + " " + StaticTexts.text_hasBeenBlocked
                    , Priority.Information, LogType.Vic, Root.CurrentLogin);
            return isPassIpTest;
        }

        public void UpdateFirewallRules()
        {
            // Reapplies the current firewall rules to connected active sessions; waiting and
            // export sessions are not in the snapshot and are skipped. An exception for one
            // session is ignored so the rest are still checked.
            List<IServerSession> sorted = GetSortedSessions();
            foreach (IServerSession item in sorted)
            {
                try
                {
                    if (item.TcpClient != null && item.TcpClient.Connected)
                        if (!IpFiltringTest(item.TcpClient.Client.RemoteEndPoint as IPEndPoint))
                        {
                            RemoveSession(item);
                        }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Odpowiedzialne za stworzenie sesji
        /// </summary>
        protected virtual IServerSession CreateSession(TcpClient client)
        {
            // The base returns null, which makes TryAddNewClient close the connection; subclasses
            // override this to build real sessions.
            return null;
        }

        /// <summary>
        /// Dodaj sesję do listy sesji
        /// </summary>
        protected void AddSession(IServerSession session, bool waitForLogIn)
        {
            lock (this)
            {
                // Passing false also promotes a session out of the waiting list; the Contains
                // checks keep each session in a list only once.
                if (waitForLogIn)
                {
                    if (!sesionsWaiting.Contains(session))
                        sesionsWaiting.Add(session);
                    DeveloperMenager.Log(string.Format(" {0}  Add Waiting Session - W: {1}", ServerType, sesionsWaiting.Count));
                }
                else
                {
                    if (!sesionsList.Contains(session))
                        sesionsList.Add(session);
                    sesionsWaiting.Remove(session);
                    DeveloperMenager.Log(string.Format(" {0} Sessions C:{1}, W: {2} AddSession {3}", ServerType, sesionsList.Count, sesionsWaiting.Count, session));
                }
                // In both cases the TcpClient now has a session, so it no longer counts as a
                // pending client in InQueue.
                clientsWaiting.Remove(session?.TcpClient);
            }
        }

        /// <summary>
        /// Usuń sesję
        /// </summary>
        protected void RemoveSession(IServerSession session)
        {
            lock (this)
            {
                try
                {
                    // A failing CloseSession is only logged, so the session is still taken out of
                    // every list.
                    session.CloseSession();
                }
                catch(Exception ex)
                {
                    DeveloperMenager.Log(string.Format(" {0} CloseSession {1} - ERROR", ServerType, session) + ex);
                }
                string text = string.Format("RemoveSesion {0}", session);
                sesionsList.Remove(session);
                sesionsWaiting.Remove(session);
                clientsWaiting.Remove(session?.TcpClient);
                DeveloperMenager.Log(string.Format(" {0} Sessions C:{1}, W: {2} {3}", ServerType, sesionsList.Count, sesionsWaiting.Count, text));
            }
        }

        /// <summary>
        /// Do loga w metodzie dodaj jeśli przeładowane zostanie nie będziemy
        /// otrzymywać wszystkich komunikatów
        /// </summary>
        protected virtual void LogConnectionsLimitExceed(IServerSession session)
        {
            // The base ignores the session argument, so overrides can log which session hit the
            // limit.
            Root.LogSystemObject.AddLogApplication(StaticTexts.text_maxConnectionNumberHasBeenExceded
                    , Priority.Information, LogType.Vic, Root.CurrentLogin);
        }

        protected virtual bool WaitForIndentifyUser()
        {
            // False sends new sessions straight to the active list; an override returning true
            // parks them in the waiting list until NotifyIsLogged.
            return false;
        }

        /// <summary>
        /// Dodaj nowego klienta
        /// </summary>
        private void TryAddNewClient(TcpClient client)
        {
            IServerSession newSession = null;
            try
            {
                // The capacity check rejects a client only when no identification is needed;
                // clients that log in later pass here, and the limit is applied to them in
                // NotifyIsLogged.
                bool iuser = !WaitForIndentifyUser();
                if (!IsFreeSession)
                {
                    if (iuser)
                    {
                        LogConnectionsLimitExceed(null);
                        RemoveClient(client);
                        return;
                    }
                }
                // The firewall test runs before CreateSession, so blocked addresses never get a
                // session.
                if (!IpFiltringTest(client.Client.RemoteEndPoint as IPEndPoint))
                {
                    RemoveClient(client);
                    return;
                }
                newSession = CreateSession(client);

                if (newSession != null)
                {
                    lock (this)
                    {
                        if (iuser)
                        {
                            AddSession(newSession, false);
                        }
                        else
                        {
                            AddSession(newSession, true);
                        }
                    }
                }
                else
                {
                    RemoveClient(client);
                }

                return;
            }
            catch (Exception)
            {
            }
            return;
        }

        protected virtual int MaxClientsCount
        {
            get
            {
                // By default the limit comes from the firewall configuration; subclasses can
                // override it.
                return Quasaren.Net.Firewall.Firewall.Instance.Config.MaxConnecion;
            }
        }

        public bool IsRunning
        {
            get
            {
                return isRunning;
            }
            set { isRunning = value; }
        }

        /// <summary>
        /// Procedura przyjmujaca połączenia
        /// </summary>
        private void ListnerProcedure()
        {
            try
            {
                // Listens on all local interfaces. A failure here or in Start logs the error,
                // raises ServerRunFailed and ends the thread.
                listner = new TcpListener(IPAddress.Any, Configure.Port);
            }
            catch (System.Exception error)
            {                
                Root.LogSystemObject.AddLogException("Error during run server " + GetListnerThreadName() + " on port " + Configure.Port.ToString() + " : " + error.ToString());
                OnServerRunFailed(new EventArgs());
                return;
            }
            listnerProcedureWhile = true;
            try
            {
                listner.Start();
            }
            catch (Exception error)
            {
                Root.LogSystemObject.AddLogException("Error during run server " + GetListnerThreadName() + " on port " + Configure.Port.ToString() + " : " + error.ToString());
                OnServerRunFailed(new EventArgs());
                return;
            }
            OnServerRunSuccess(new EventArgs());

            while (listnerProcedureWhile)
            {
                try
                {
                    // Set inside the loop, so IsServerRunning becomes true only after the listener
                    // has started.
                    isRunning = true;
                    isOpen = true;
                    TcpClient newClient = null;
                    // Pending is polled with a 10 ms sleep instead of a blocking accept, so the
                    // loop sees Close clearing the flag and returns.
                    while (!listner.Pending())
                    {
                        if (!listnerProcedureWhile)
                            return;
                        Thread.Sleep(10);
                    }
                    newClient = listner.AcceptTcpClient();
                    // InQueue counts waiting sessions plus clients without a session yet; e.g. 60
                    // plus 41 gives 101, and the new connection is closed at once.
                    if (InQueue > 100)
                        RemoveClient(newClient);
                    else
                    {
                        AddClient(newClient);
                    }
                }
                catch (Exception)
                {
                    // Errors, such as an accept on a stopped listener, pause 300 ms before the
                    // loop checks the flag again.
                    Thread.Sleep(300);
                }
            }
        }

        private void AddClient(TcpClient client)
        {
            lock (this)
            {
                // The client is recorded before its thread starts, so InQueue already counts it. A
                // thread per client keeps a slow CreateSession from blocking the accept loop.
                clientsWaiting.Add(client);
            }
            Thread t = new Thread(() =>
            {
                TryAddNewClient(client);
            });
            t.Name = "TryAddNewClient " + client.Client.RemoteEndPoint.ToString();
            t.IsBackground = true;
            t.Start();
        }

        private void RemoveClient(TcpClient client)
        {
            try
            {
                client.Close();
                lock (this)
                    clientsWaiting.Remove(client);
            }
            catch (Exception ex)
            {
                DeveloperMenager.Log(string.Format("> RemoveClient exeption {0}", client) + ex);
                // The rethrow reaches the catch in TryAddNewClient or in the accept loop.
                throw;
            }
        }

        /// <summary>
        /// Zamknij gniazdo sprzed spotkania z nowym klientem
        /// </summary>
        public virtual void Close()
        {
            // Order: stop accepting, abort both threads, close all sessions, then run one cleaning
            // pass. Each step swallows its own exceptions, so later steps still run and
            // ServerStopped is always raised.
            listnerProcedureWhile = false;
            try
            {
                if (listner != null)
                {
                    listner.Stop();
                }
            }
            catch { }
            try
            {
                if (thrListner != null)
                {
                    thrListner.Abort();
                }
            }
            catch { }
            try
            {
                if (thrCleaning != null)
                {
                    thrCleaning.Abort();
                }
            }
            catch { }
            lock (this)
                try
                {
                    sesionsWaiting.ForEach(s => s.CloseSession());
                    sesionsList.ForEach(s => s.CloseSession());
                    CleaningProcedureInput();
                }
                catch
                {

                }
            isOpen = false;
            isRunning = false;
            OnServerStopped(new EventArgs());
        }

        protected virtual string GetListnerThreadName()
        {
            return "Listner";
        }

        protected virtual string GetCleanThreadName()
        {
            return "Cleaner";
        }

        /// <summary>
        /// Otworz gniazdo oczekujace na nowych klientów
        /// </summary>
        public virtual void Open()
        {
            try
            {
                // A running server is closed first, so Open also restarts it.
                if (IsServerRunning())
                    Close();
            }
            catch { }
            thrListner = new Thread(
                ListnerProcedure
                );
            // Background threads do not keep the process alive on exit.
            thrListner.IsBackground = true;
            thrListner.Name = GetListnerThreadName();
            thrListner.Start();
            thrCleaning = new Thread(CleaningProcedure);
            thrCleaning.IsBackground = true;
            thrCleaning.Name = GetCleanThreadName();
            thrCleaning.Start();

        }

        public bool IsServerRunning()
        {
            return isOpen;
        }

        private bool isOpen = false;
        private bool isRunning = false;

        public bool AddAddressToAllowList(string address)
        {
            IPAddress addr = IPAddress.None;
            try
            {
                string[] portAndIpAdd = address.Split(new char[] { ':' });
                if (portAndIpAdd != null)
                {
                    if (portAndIpAdd.Length > 0)
                    {
                        addr = IPAddress.Parse(portAndIpAdd[0]);
                    }
                }
            }
            catch
            {
                addr = IPAddress.None;
            }
            if (addr != IPAddress.None)
            {
                if (Root.Firewall != null)
                {
                    // Returns true and saves only when the address was newly added; an existing
                    // entry gives false.
                    if (!Root.Firewall.IsAddresExistInAllowList(addr))
                    {
                        Root.Firewall.AddAddressToAllowList(addr);
                        SaveConfig();
                        return true;
                    }
                }
            }
            return false;
        }

        public bool AddAddressToDenyList(string address)
        {
            IPAddress addr = IPAddress.None;
            try
            {
                // Same parsing as the allow list: the part before the first colon, with
                // IPAddress.None on failure.
                string[] portAndIpAdd = address.Split(new char[] { ':' });
                if (portAndIpAdd != null)
                {
                    if (portAndIpAdd.Length > 0)
                    {
                        addr = IPAddress.Parse(portAndIpAdd[0]);
                    }
                }
            }
            catch
            {
                addr = IPAddress.None;
            }
            if (addr != IPAddress.None)
            {
                if (Root.Firewall != null)
                {
                    if (!Root.Firewall.IsAddresExistInDenyList(addr))
                    {
                        Root.Firewall.AddAddressToDenyList(addr);
                        SaveConfig();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Dodaj połaczenie do listy połaczeń
        /// </summary>
        public virtual bool NotifyIsLogged(IServerSession session)
        {
            lock (this)
            {
                // The candidate is added to a sorted snapshot of active non-export sessions. If
                // that exceeds the limit, the last entry is evicted, unless it is the candidate,
                // which is rejected and left where it is. Example: limit 2, active A and B,
                // candidate C sorting to A, C, B: B is removed and C is added.
                List<IServerSession> sorted = GetSortedSessions();
                if (!sesionsList.Contains(session))
                {
                    sorted.Add(session);
                    sorted.Sort();
                    if (sorted.Count > MaxClientsCount)
                    {
                        IServerSession theLowest = sorted.Last();
                        if (theLowest == session)
                        {
                            LogConnectionsLimitExceed(session);
                            return false;
                        }
                        LogConnectionsLimitExceed(theLowest);
                        RemoveSession(theLowest);
                    }
                    AddSession(session, false);
                }
                // A session that is already active returns true without changes.
                return true;
            }
        }

        /// <summary>
        /// Usuń połączenie z listy połączeń
        /// </summary>
        public virtual void NotifyClosed(IServerSession session)
        {
            RemoveSession(session);
        }

        public int GetAcctuallyConnectionCount()
        {
            if (sesionsList == null)
                return 0;
            return sesionsList.Count;
        }

        public List<IServerSession> GetSessionList()
        {
            // Returns the live list; CloneSessionList gives a copy taken under the lock.
            return sesionsList;
        }

        public List<IServerSession> CloneSessionList()
        {
            List<IServerSession> clone = new List<IServerSession>();
            lock (this)
            {
                foreach (IServerSession session in sesionsList)
                    clone.Add(session);
            }
            return clone;
        }

        public int InQueue
        {
            get
            {
                // Backlog used by the accept loop to reject connections above 100.
                return sesionsWaiting.Count + clientsWaiting.Count;
            }
        }

        protected virtual void OnServerRunSuccess(EventArgs e)
        {
            // Subscribers are notified before the log entry is written; the other two raisers do
            // the same.
            if (ServerRunSuccess != null)
                ServerRunSuccess(this, e);
            Root.LogSystemObject.AddLogApplication(string.Format("{0} {1} - {2}", StaticTexts.text_server, ServerType, StaticTexts.text_Started.ToLower()), Priority.Information, LogType.Server, Root.BaseQuasarenRoot.CurrentLogin);
        }

        protected virtual void OnServerRunFailed(EventArgs e)
        {
            if (ServerRunFailed != null)
                ServerRunFailed(this, e);
            Root.LogSystemObject.AddLogApplication(string.Format("{0} {1} - {2}", StaticTexts.text_server, ServerType, StaticTexts.text_RunFailed.ToLower()), Priority.Error, LogType.Server, Root.CurrentLogin);
        }

        protected virtual void OnServerStopped(EventArgs e)
        {
            if (ServerStopped != null)
                ServerStopped(this, e);
            Root.LogSystemObject.AddLogApplication(string.Format("{0} {1} - {2}", StaticTexts.text_server, ServerType, StaticTexts.text_Stopped.ToLower()), Priority.Information, LogType.Server, Root.BaseQuasarenRoot.CurrentLogin);
        }

        /// <summary>
        /// Active sessions; sesionsWaiting holds sessions awaiting NotifyIsLogged, and
        /// clientsWaiting holds accepted TcpClients without a session yet. All three are shared
        /// between threads and changed under lock(this).
        /// </summary>
        protected List<IServerSession> sesionsList = new List<IServerSession>();
        protected List<IServerSession> sesionsWaiting = new List<IServerSession>();
        protected List<TcpClient> clientsWaiting = new List<TcpClient>();
    }
}
