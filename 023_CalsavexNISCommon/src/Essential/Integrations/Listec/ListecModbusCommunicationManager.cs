/*
 * Process-wide registry of open Listec Modbus links, one per COM port name or IP address, reached
 * through the lazily created Instance. The add methods look up an existing link by key, build a
 * new TCP or serial link, and register it only when InitCommunication succeeds. The remove methods
 * disconnect a link that is still connected and drop it from the list. All list access runs under
 * the static syncRoot, which also guards creation of the instance.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.Listec
{
    using Calsavex.NIS.Common.Listec;
    using IntegrationsCommunication;
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;

    class ListecModbusCommunicationManager
    {
        /// <summary>
        /// Assigned once in Instance; holds RTU and IP links together, keyed by ComPort or IP.
        /// </summary>
        private List<ListecModbusCommunication> activeModbusElements;

        /// <summary>
        /// Scans every entry and returns the last one whose key equals port: an RTU entry matches
        /// on ComPort, an IP entry on a non-empty IP. An RTU link and an IP link with the same key
        /// string could both match, and the later one in the list wins. Returns null when nothing
        /// matches. C# locks are re-entrant on the same thread, so callers that already hold
        /// syncRoot can call this.
        /// </summary>
        private ListecModbusCommunication getElement(string port)
        {
            ListecModbusCommunication modbus = null;
            // Uses the same static syncRoot that guards every change to the list.
            lock (syncRoot)
            {
                foreach (ListecModbusCommunication m in this.activeModbusElements)
                {
                    if (m.ConnectionType == ListecModbusConnectionType.RTU)
                    {
                        if (((ListecModbusSerialCommunication)m).ComPort == port)
                        {
                            modbus = m;
                        }
                    }
                    else if (m.ConnectionType == ListecModbusConnectionType.IP)
                    {
                        if (!string.IsNullOrEmpty(((ListecModbusTCPCommunication)m).IP))
                        {
                            if (((ListecModbusTCPCommunication)m).IP == port)
                            {
                                modbus = m;
                            }
                        }
                    }
                }
            }
            return modbus;
        }

        /// <summary>
        /// Returns the link registered under ip only if it is an IP link; an RTU match on the same
        /// string gives null.
        /// </summary>
        public ListecModbusCommunication GetTCPDevice(string ip)
        {
            ListecModbusCommunication result = null;
            ListecModbusCommunication p = this.getElement(ip);
            if (p != null)
            {
                if (p.ConnectionType == ListecModbusConnectionType.IP)
                {
                    result = p;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the link registered under port only if it is an RTU link of the serial type;
        /// otherwise null.
        /// </summary>
        public ListecModbusCommunication GetSerialDevice(string port)
        {
            ListecModbusCommunication result = null;
            ListecModbusCommunication p = this.getElement(port);
            if (p != null)
            {
                if (p.ConnectionType == ListecModbusConnectionType.RTU)
                {
                    ListecModbusSerialCommunication m = p as ListecModbusSerialCommunication;
                    if (m != null)
                    {
                        result = m;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Any link already registered under par.IP is removed first, and disconnected if still
        /// connected, so re-adding an IP replaces the old link. The new link joins the list only if
        /// InitCommunication succeeds; otherwise Disconnect is called on it and it is dropped. The
        /// ListecModbusTCPCommunication constructor opens the TCP connection, so its exceptions
        /// propagate out of this method.
        /// </summary>
        public bool AddTCPDevice(ListecConnectionParams par, IModbusLogger log)
        {
            bool result = false;
            lock (syncRoot)
            {
                ListecModbusTCPCommunication t = this.getElement(par.IP) as ListecModbusTCPCommunication;
                if (t != null)
                {
                    // RemoveTCPDevice takes syncRoot again, which the re-entrant lock allows on
                    // this thread.
                    this.RemoveTCPDevice(par.IP);
                    t = null;
                }

                if (t == null)
                {
                    t = new ListecModbusTCPCommunication(par, log);
                    if (!t.InitCommunication())
                    {
                        if (log != null)
                        {
                            log.Information("Cannot init communication ");
                        }
                        t.Disconnect();
                        if (log != null)
                        {
                            log.Information("modbus disconnected ");
                        }
                    }
                    else
                    {
                        this.activeModbusElements.Add(t);
                    }
                }
            }
            return result;
        }

        public void RemoveTCPDevice(string ip)
        {
            lock (syncRoot)
            {
                ListecModbusTCPCommunication t = this.getElement(ip) as ListecModbusTCPCommunication;
                if (t != null)
                {
                    if (t.CheckIfConnected)
                    {
                        t.Disconnect();
                    }
                    this.activeModbusElements.Remove(t);
                }
            }
        }

        /// <summary>
        /// Unlike the TCP path, an existing link for the port is reused and returned through
        /// modbusPort without being rebuilt. A new link joins the list only when InitCommunication
        /// succeeds; on failure it is disconnected and modbusPort comes back null.
        /// </summary>
        public bool AddSerialDevice(ListecConnectionParams portParams, byte slave, ref ListecModbusCommunication modbusPort, IModbusLogger log)
        {
            bool result = false;
            lock (syncRoot)
            {
                modbusPort = this.getElement(portParams.PortName) as ListecModbusSerialCommunication;
                if (modbusPort == null)
                {
                    modbusPort = new ListecModbusSerialCommunication(portParams, log);
                    if (!modbusPort.InitCommunication())
                    {
                        if (log != null)
                        {
                            log.Information("Cannot init communication ");
                        }
                        modbusPort.Disconnect();
                        modbusPort = null;
                        if (log != null)
                        {
                            log.Information("modbus disconnected ");
                        }
                    }
                    else
                    {
                        this.activeModbusElements.Add(modbusPort);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Disconnects the link first if it reports connected; either way it leaves the list.
        /// </summary>
        public void RemoveSerialDevice(string port)
        {
            lock (syncRoot)
            {
                ListecModbusSerialCommunication p = this.getElement(port) as ListecModbusSerialCommunication;
                if (p != null)
                {
                    if (p.CheckIfConnected)
                    {
                        p.Disconnect();
                    }
                    this.activeModbusElements.Remove(p);
                }
            }
        }

        /// <summary>
        /// Guards both instance creation and every read or change of activeModbusElements.
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// Marked volatile so the unlocked null check in Instance sees a fully published instance.
        /// </summary>
        private static volatile ListecModbusCommunicationManager instance;

        /// <summary>
        /// Private, so Instance is the only way to obtain the manager.
        /// </summary>
        private ListecModbusCommunicationManager() { }

        /// <summary>
        /// Double-checked locking: the list is assigned before the instance is published, so no
        /// caller sees an instance without its list.
        /// </summary>
        public static ListecModbusCommunicationManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            ListecModbusCommunicationManager created = new ListecModbusCommunicationManager();
                            created.activeModbusElements = new List<ListecModbusCommunication>();
                            instance = created;
                        }
                    }
                }
                return instance;
            }
        }
    }
}
