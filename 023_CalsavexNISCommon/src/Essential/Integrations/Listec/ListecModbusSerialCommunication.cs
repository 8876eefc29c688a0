/*
 * Serial RTU variant of the Listec Modbus link. It configures a System.IO.Ports.SerialPort from
 * ListecConnectionParams, builds an RTU master on it, and identifies itself by COM port name. The
 * centrals it serves are the RTU ListecCentral objects in AppObjects whose PortName equals
 * ComPort, ordered by slave address. Closing the port also removes the link from the manager's
 * registry.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.Listec
{
    using Calsavex.NIS.Common.Listec;
    using IntegrationsCommunication;
    using IntegrationsCommunication.Modbus;
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;
    using System.Net.Sockets;
    using Utilities;

    public class ListecModbusSerialCommunication : ListecModbusCommunication
    {
        /// <summary>
        /// Registry key in ListecModbusCommunicationManager; copied from Port.PortName in the
        /// constructor.
        /// </summary>
        public string ComPort { get; set; }
        public SerialPort Port { get; set; }

        protected override string CommunicationName
        {
            get
            {
                return string.Format("{0} {1}", base.CommunicationName, this.ComPort);
            }
        }

        public override void OnLog(Exception ex)
        {
            LogsTools.AddErrorToFileWithInnerExceptions("ListecModbusSerialCommunication Port " + this.ComPort + " ", ex);
        }

        /// <summary>
        /// True when no RTU central uses this port, or when every such central reports not
        /// connected. The ordering has no effect on the result.
        /// </summary>
        protected override bool AllCentralDisconnected()
        {
            bool doit = false;
            if (this.ConnectionType == ListecModbusConnectionType.RTU)
            {
                doit = true;
                List<ListecCentral> ListecCentrals = AppObjects.Instance.Collection.OfType<ListecCentral>().Where(x => x.ConnectionType == ListecModbusConnectionType.RTU && x.PortName == this.ComPort).OrderBy(x => x.SlaveAddress).ToList();
                if (ListecCentrals != null && ListecCentrals.Count > 0)
                {
                    doit = ListecCentrals.All(x => !x.CheckIfConnected());
                }
            }

            return doit;
        }

        /// <summary>
        /// Ordering by slave address sets the order in which GetState polls the centrals.
        /// </summary>
        public override List<long> GetCentrals()
        {
            return AppObjects.Instance.Collection
                  .OfType<ListecCentral>()
                  .Where(x => x.ConnectionType == ListecModbusConnectionType.RTU && x.PortName == this.ComPort)
                  .OrderBy(x => x.SlaveAddress)
                  .Select(x => x.Id)
                  .ToList();
        }

        /// <summary>
        /// Reuses an existing SerialPort and only overwrites its settings; the port is not opened
        /// here. Read and write timeouts are in milliseconds.
        /// </summary>
        private void SetSerialSettings(ListecConnectionParams portParams)
        {
            if (this.Port == null)
            {
                this.Port = new SerialPort();
            }
            this.Port.BaudRate = portParams.BaudRate;
            this.Port.PortName = portParams.PortName;
            this.Port.DataBits = portParams.DataBits;
            this.Port.StopBits = portParams.StopBitsRS;
            this.Port.Parity = portParams.ParityRS;
            this.Port.RtsEnable = portParams.RtsEnable;
            this.Port.DtrEnable = portParams.DtrEnable;
            this.Port.ReadTimeout = portParams.ReadTimeout;
            this.Port.WriteTimeout = portParams.WriteTimeout;
        }

        public ListecModbusSerialCommunication(ListecConnectionParams portParams, IModbusLogger logger)
            : base(ListecModbusConnectionType.RTU, logger)
        {
            this.ReadTimeout = portParams.ReadTimeout;
            this.WriteTimeout = portParams.WriteTimeout;
            this.SetSerialSettings(portParams);
            // Taken after SetSerialSettings, so ComPort equals the configured PortName.
            this.ComPort = Port.PortName;
        }

        protected override void ClosePort()
        {
            if (this.Port != null)
            {
                this.Port.Close();
            }
            // Removal from the registry happens even when no port exists.
            ListecModbusCommunicationManager.Instance.RemoveSerialDevice(this.ComPort);
        }

        /// <summary>
        /// Opening and using the port are left to CreateRTU, which gets OnLog as its error
        /// callback. Returns false when no master is built or the master reports not connected.
        /// </summary>
        public override bool InitCommunication()
        {
            this.Master = ModbusSerialMaster.CreateRTU(this.Port, this.OnLog);
            if (this.Master == null)
            {
                return false;
            }
            return this.Master.CheckIfConnected();
        }

        /// <summary>
        /// True only when all nine settings match: baud rate, data bits, RTS, DTR, parity, port
        /// name, stop bits and both timeouts. Returns false for null params or when no port exists.
        /// </summary>
        public override bool IsTheSameConnection(ListecConnectionParams p)
        {
            if (p == null || this.Port == null)
            {
                return false;
            }

            return p.BaudRate == this.Port.BaudRate && p.DataBits == this.Port.DataBits && p.RtsEnable == this.Port.RtsEnable 
                && p.DtrEnable == this.Port.DtrEnable && p.ParityRS == this.Port.Parity && p.PortName == this.Port.PortName 
                && p.StopBitsRS == this.Port.StopBits && this.ReadTimeout == p.ReadTimeout && this.WriteTimeout == p.WriteTimeout;
        }
    }
}
