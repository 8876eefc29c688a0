/*
 * Runs one process-wide SNMP trap receiver on a shared Listener, with bindings per local port that
 * hold the agent endpoints and device ids whose traps arrive there. FillTrapDevices and the add
 * and remove methods create, fill and drop bindings, and a port's binding goes away once its last
 * device leaves. ConnectAll starts an endless loop that tries every ten seconds to start each
 * inactive binding. MessageReceived maps the trap's sender to a device id and hands the trap to
 * that device on a pool task. Most failures are wrapped and passed to TrapListener_ExceptionRaised
 * to be logged instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    public class SNMPListener
    {
        /// <summary>
        /// Lock for the double-checked creation in Instance; volatile on instance keeps other
        /// threads from seeing a half-built object.
        /// </summary>
        private static object syncRoot = new object();
        private static volatile SNMPListener instance;
        [NonSerialized]
        private Listener TrapListener;
        //-----------------------
        public SNMPListener()
        {
            // The handlers are attached once, on the Listener, and both treat the sender as the
            // ListenerBinding that raised the event.
            TrapListener = new Listener();
            TrapListener.ExceptionRaised += new EventHandler<ExceptionRaisedEventArgs>(TrapListener_ExceptionRaised);
            TrapListener.MessageReceived += new EventHandler<MessageReceivedEventArgs>(TrapListener_MessageReceived);
        }
        /// <summary>
        /// Returns a snapshot of each binding's endpoint, active flag and assigned devices; if
        /// enumeration throws, an empty list comes back rather than a partial one.
        /// </summary>
        public List<SNMPListenerBindingShortDetails> GetBindings()
        {
            List<SNMPListenerBindingShortDetails> list = new List<SNMPListenerBindingShortDetails>();
            try
            {
                if (TrapListener != null)
                {
                    foreach (ListenerBinding bind in TrapListener.Bindings)
                    {
                        list.Add(new SNMPListenerBindingShortDetails(bind.Endpoint, bind.IsActive, bind.AssignedDevices));
                    }
                }
            }
            catch (Exception)
            {
                list = new List<SNMPListenerBindingShortDetails>();
            }
            return list;
        }
        void TrapListener_ExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {
            // The internal error paths call this with the SNMPListener itself as sender, so the
            // cast gives null and only the file log is written. A real binding also adds an
            // SNMPBindDown entry with its port.
            ListenerBinding b = sender as ListenerBinding;
            if (b != null)
            {
                AppLog log = new AppLog(LogType.SNMPBindDown, " " + Translation.dictionary.Instance["Port"] + " " + b.Endpoint.Port + " " + e.Exception.Message);
                Kernel.KernelFactory.Instance.AddLog(log);
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SNMP Listener exception: " + e.Exception.Message, e.Exception);
            }
            else
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SNMP Listener exception: " + e.Exception.Message, e.Exception);
            }
        }
        void TrapListener_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            ListenerBinding b = (ListenerBinding)sender;
            if (b != null)
            {
                // Looks up the device id registered for the trap's sender endpoint through
                // AddTrapDevice.
                long sourceDevId = b.GetDeviceIdByEndoint(e.Sender);
                AppObject ob = AppObjects.Instance.GetAppObjectById(sourceDevId);
                if (ob != null)
                {
                    // Traps for devices that are not connected are dropped without a log.
                    if (ob.IsConnected)
                    {
                        // The device handles the trap on a pool task, so its handler does not hold
                        // up this event; the 100 ms sleep then blocks the thread that raised the
                        // event.
                        Task.Factory.StartNew(() =>
                        {
                            ((ISNMPTrapReceivingDevice)ob).TrapListener_MessageReceived(sender, e);
                        });
                        Thread.Sleep(100);
                    }
                }
                else
                {
                    var senderEndPoint = e.Sender.ToString();
                    Utilities.LogsTools.AddLog("Can't find device with this ID " + sourceDevId + " Sender: " + senderEndPoint, Utilities.Enums.LogSectionType.SNMP, Utilities.Enums.LogsType.Error);
                }
            }
        }
        public static SNMPListener Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new SNMPListener();
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// Unhooks both handlers before Stop; a failure is wrapped with the port number and logged
        /// through TrapListener_ExceptionRaised.
        /// </summary>
        public bool StopListenerBinding(ListenerBinding bind)
        {
            bool res = false;
            try
            {
                bind.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(TrapListener_MessageReceived);
                bind.ExceptionRaised -= new EventHandler<ExceptionRaisedEventArgs>(TrapListener_ExceptionRaised);
                bind.Stop();
            }
            catch (Exception ex)
            {
                Exception exc = new Exception(" " + Translation.dictionary.Instance["SNMP Listener StopListenerBinding on port:"] + " " + bind.Endpoint.Port, ex);
                TrapListener_ExceptionRaised(this, new ExceptionRaisedEventArgs(exc));
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Startistening never returns, so it runs on its own task and ConnectAll returns at once.
        /// </summary>
        public void ConnectAll()
        {
            Task.Factory.StartNew(Startistening);
        }
        void StartBinding(ListenerBinding bind)
        {
            // TryEnter skips a binding whose lock is held, for instance by an overlapping pass,
            // instead of waiting for it.
            if (Monitor.TryEnter(bind.SyncRoot))
            {
                try
                {
                    if (!bind.IsActive)
                    {
                        bind.Start();
                        AppLog log = new AppLog(LogType.SNMPCommunicationEstablished, Translation.dictionary.Instance["Port"] + " " + bind.Endpoint.Port + " " + Translation.dictionary.Instance["open"]);
                        Kernel.KernelFactory.Instance.AddLog(log);
                    }
                }
                catch (Exception)
                {
                    // When Start throws, both handlers are removed, so this binding no longer
                    // reaches this listener's handlers.
                    bind.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(TrapListener_MessageReceived);
                    bind.ExceptionRaised -= new EventHandler<ExceptionRaisedEventArgs>(TrapListener_ExceptionRaised);
                }
                finally
                {
                    Monitor.Exit(bind.SyncRoot);
                }
            }
        }
        public void Startistening()
        {
            while (true)
            {
                // Each pass is started with Task.Run and not awaited, so a pass still running
                // after ten seconds overlaps the next. The TryEnter in StartBinding keeps two
                // passes from starting one binding at the same time.
                Task.Run(() => Parallel.ForEach(TrapListener.Bindings, x =>
                {
                    StartBinding(x);
                }));
                Thread.Sleep(10000);
            }            
        }
        /// <summary>
        /// Stops each binding through StopListenerBinding, then clears the Listener's bindings; any
        /// error is wrapped and logged.
        /// </summary>
        public void StopListening()
        {
            try
            {
                if (TrapListener != null)
                {
                    foreach (ListenerBinding bind in TrapListener.Bindings)
                    {
                        StopListenerBinding(bind);
                    }
                    TrapListener.ClearBindings();
                }
            }
            catch (Exception ex)
            {
                Exception exc = new Exception(" " + Translation.dictionary.Instance["SNMPListener stop listening error:"] + " ", ex);
                TrapListener_ExceptionRaised(this, new ExceptionRaisedEventArgs(exc));
            }
        }
        public bool AddListenerBinding(int port)
        {
            bool res = false;
            try
            {
                // Port zero counts as success without creating a binding.
                if (port == 0) return true;
                if (TrapListener != null)
                {
                    // Bindings are keyed by IPAddress.Any and the port, the same endpoint the
                    // lookup methods build.
                    IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, port);
                    TrapListener.AddBinding(endPoint);
                    // The result is true only if the binding can be found after adding it.
                    if (GetListenerBinding(endPoint) != null) res = true;
                }
            }
            catch (Exception ex)
            {
                res = false;
                Exception exc = new Exception(" " + Translation.dictionary.Instance["SNMPListener add ListenerBinding error:"] + " " + Translation.dictionary.Instance["Port"] + " " + port + " ", ex);
                TrapListener_ExceptionRaised(this, new ExceptionRaisedEventArgs(exc));
            }
            return res;
        }
        bool IsListenerBindingExists(IPEndPoint end)
        {
            if (TrapListener == null) return false;
            else if (GetListenerBinding(end) != null) return true;
            else return false;
        }
        public void FillTrapDevices()
        {
            try
            {
                // Devices are taken in trap-port order and copied with ToList before the loop, and
                // those with an expired licence are skipped. Two devices on port 5000 give one
                // binding: the first creates it, and both are added to it.
                IEnumerable<ISNMPTrapReceivingDevice> devices = AppObjects.Instance.Collection.OfType<ISNMPTrapReceivingDevice>().OrderBy(x => x.TrapPort);
                foreach (ISNMPTrapReceivingDevice device in devices.ToList())
                {
                    if (!device.IsDeviceLicenseExpired)
                    {
                        if (!IsListenerBindingExists(new IPEndPoint(IPAddress.Any, device.TrapPort)))
                        {
                            AddListenerBinding(device.TrapPort);
                        }
                        AddDeviceToListenerBinding(device.TrapPort, device);
                    }
                }
            }
            catch (Exception ex)
            {
                Exception exc = new Exception(Translation.dictionary.Instance["SNMPListener fill trap devices error:"] + " ", ex);
                TrapListener_ExceptionRaised(this, new ExceptionRaisedEventArgs(exc));
            }
        }
        public ListenerBinding GetListenerBinding(IPEndPoint end)
        {
            // IPEndPoint.Equals compares address and port, so only a binding on IPAddress.Any with
            // that port matches; with no match the result is null.
            return TrapListener.Bindings.Where(x => x.Endpoint.Equals(end)).FirstOrDefault();
        }
        bool IsTheSamePort(ISNMPTrapReceivingDevice oldDevice, ISNMPTrapReceivingDevice newDevice)
        {
            return oldDevice.TrapPort == newDevice.TrapPort ? true : false;
        }
        /// <summary>
        /// A change of trap port, agent IP or agent port needs rebinding; the new port is joined
        /// only if leaving the old one succeeded.
        /// </summary>
        public void ChangeSNMPDeviceSettings(AppObject oldDevice, AppObject newDevice)
        {
            try
            {
                if (!(oldDevice is ISNMPTrapReceivingDevice) || !(newDevice is ISNMPTrapReceivingDevice)) return;
                // Nothing changes when trap port, agent IP and agent port are all equal, for
                // example both on trap port 5000 with the same agent endpoint.
                if (IsTheSamePort((ISNMPTrapReceivingDevice)oldDevice, (ISNMPTrapReceivingDevice)newDevice)
                    && ((ISNMPTrapReceivingDevice)oldDevice).IP == ((ISNMPTrapReceivingDevice)newDevice).IP
                    && ((ISNMPTrapReceivingDevice)oldDevice).AgentPort == ((ISNMPTrapReceivingDevice)newDevice).AgentPort) return;
                // Removal may drop the old port's binding if this was its last device;
                // AddDeviceToListenerBinding creates a binding for the new port when needed.
                if (RemoveDeviceFromListenerBinding(((ISNMPTrapReceivingDevice)oldDevice).TrapPort, (ISNMPTrapReceivingDevice)oldDevice))
                {
                    AddDeviceToListenerBinding(((ISNMPTrapReceivingDevice)newDevice).TrapPort, (ISNMPTrapReceivingDevice)newDevice);
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("SNMPListener ChangeSNMPDeviceSettings error: ", ex);
            }
        }
        public void AddDeviceToListenerBinding(int port, ISNMPTrapReceivingDevice ob)
        {
            try
            {
                // Port zero is refused and logged here, whereas AddListenerBinding and
                // RemoveDeviceFromListenerBinding treat zero as success.
                if (port == 0)
                {
                    Utilities.LogsTools.AddLog("Can't add device with Port equals zero", Utilities.Enums.LogSectionType.SNMP, Utilities.Enums.LogsType.Error);
                    return;
                }
                if (TrapListener != null)
                {
                    IPEndPoint ipEndPoint69 = new IPEndPoint(IPAddress.Any, port);
                    ListenerBinding bind = GetListenerBinding(ipEndPoint69);
                    if (bind != null)
                    {
                        // The device is keyed by its agent endpoint, built from IP and AgentPort.
                        // IPAddress.Parse throws on a malformed address, and the catch below logs
                        // that with the port.
                        bind.AddTrapDevice(new IPEndPoint(IPAddress.Parse(ob.IP), ob.AgentPort), ob.Id);
                    }
                    else
                    {
                        // No binding exists for this port yet, so one is created and looked up
                        // again before the device is added.
                        AddListenerBinding(port);
                        bind = GetListenerBinding(ipEndPoint69);
                        bind.AddTrapDevice(new IPEndPoint(IPAddress.Parse(ob.IP), ob.AgentPort), ob.Id);
                    } 
                }
            }
            catch (Exception ex)
            {
                Exception exc = new Exception(" " + Translation.dictionary.Instance["SNMPListener add ListenerBinding error:"] + " " + Translation.dictionary.Instance["Port"] + " " + port + " ", ex);
                TrapListener_ExceptionRaised(this, new ExceptionRaisedEventArgs(exc));
            }
        }
        public bool RemoveDeviceFromListenerBinding(int port, ISNMPTrapReceivingDevice ob)
        {
            bool res = false;
            try
            {
                // Zero ports have no binding, so removal reports success at once.
                if (port == 0) { return true; }
                if (TrapListener != null)
                {
                    IPEndPoint ipEndPoint69 = new IPEndPoint(IPAddress.Any, port);
                    ListenerBinding bind = GetListenerBinding(ipEndPoint69);
                    if (bind != null)
                    {
                        bind.RemoveTrapDevice(new IPEndPoint(IPAddress.Parse(ob.IP), ob.AgentPort));
                        // A binding with no devices left is stopped and removed, so an idle port
                        // is not kept open.
                        if (bind.AssignedDevices.Count == 0)
                        {
                            RemoveListenerBinding(port);
                        }
                        // True whenever a binding for the port existed, whether or not the agent
                        // endpoint was registered on it.
                        res = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Exception exc = new Exception(" " + Translation.dictionary.Instance["SNMPListener remove ListenerBinding error:"] + " " + Translation.dictionary.Instance["Port"] + " " + port + " ", ex);
                TrapListener_ExceptionRaised(this, new ExceptionRaisedEventArgs(exc));
                res = false;
            }
            return res;
        }
        public void RemoveListenerBinding(int port)
        {
            try
            {
                if (TrapListener != null)
                {
                    IPEndPoint ipEndPoint69 = new IPEndPoint(IPAddress.Any, port);
                    ListenerBinding bind = GetListenerBinding(ipEndPoint69);
                    if (bind != null)
                    {
                        // Handlers are unhooked before Stop and RemoveBinding; the close entry is
                        // logged under the SNMPCommunicationEstablished type with the word close.
                        bind.MessageReceived -= new EventHandler<MessageReceivedEventArgs>(TrapListener_MessageReceived);
                        bind.ExceptionRaised -= new EventHandler<ExceptionRaisedEventArgs>(TrapListener_ExceptionRaised);
                        bind.Stop();
                        TrapListener.RemoveBinding(ipEndPoint69);
                        AppLog log = new AppLog(LogType.SNMPCommunicationEstablished, Translation.dictionary.Instance["Port"] + " " + port.ToString() + " " + Translation.dictionary.Instance["close"]);
                        Kernel.KernelFactory.Instance.AddLog(log);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go back to the caller; RemoveDeviceFromListenerBinding catches and logs
                // them.
                throw ex;
            }
        }
    }  
}
