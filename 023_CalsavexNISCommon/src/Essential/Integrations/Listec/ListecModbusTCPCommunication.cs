/*
 * TCP variant of the Listec Modbus link, keyed by IP address. Its constructor opens a TcpClient to
 * the given IP and port with the configured timeouts, and InitCommunication builds an IP master on
 * that client. The centrals it polls are the IP ListecCentral objects with a matching IP and port,
 * ordered by slave address. Closing the client also removes the link from the manager's registry.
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

    public class ListecModbusTCPCommunication : ListecModbusCommunication
    {
        /// <summary>
        /// Matches on IP, port and both timeouts; returns false for null params or when no client
        /// exists.
        /// </summary>
        public override bool IsTheSameConnection(ListecConnectionParams p)
        {
            if (p == null || this.Client == null)
            {
                return false;
            }

            return this.IP == p.IP && this.Port == p.Port && this.ReadTimeout == p.ReadTimeout && this.WriteTimeout == p.WriteTimeout;
        }

        public TcpClient Client
        {
            get;
            private set;
        }

        protected override string CommunicationName
        {
            get
            {
                return string.Format("{0} {1}", base.CommunicationName, this.IP);
            }
        }

        public string IP { get; set; }
        public int Port { get; set; }

        protected override void ClosePort()
        {
            if (this.Client != null)
            {
                this.Client.Close();
            }

            ListecModbusCommunicationManager.Instance.RemoveTCPDevice(this.IP);
        }

        /// <summary>
        /// Matches centrals by IP only, so a connected central on the same IP but another port also
        /// keeps the link open. True when none match or all report not connected.
        /// </summary>
        protected override bool AllCentralDisconnected()
        {
            bool doit = false;

            doit = true;
            List<ListecCentral> ListecCentrals = AppObjects.Instance.Collection.OfType<ListecCentral>().Where(x => x.ConnectionType == ListecModbusConnectionType.IP && x.IP == this.IP).OrderBy(x => x.SlaveAddress).ToList();
            if (ListecCentrals != null && ListecCentrals.Count > 0)
            {
                doit = ListecCentrals.All(x => !x.CheckIfConnected());
            }

            return doit;
        }

        public override List<long> GetCentrals()
        {
            return AppObjects.Instance.Collection
                  .OfType<ListecCentral>()
                  .Where(x => x.ConnectionType == ListecModbusConnectionType.IP && x.Port == this.Port && x.IP == this.IP)
                  .OrderBy(x => x.SlaveAddress)
                  .Select(x => x.Id)
                  .ToList();
        }

        /// <summary>
        /// The TcpClient(string, int) constructor connects at once, so an unreachable endpoint
        /// throws here and no object is returned. Receive and send timeouts are in milliseconds.
        /// </summary>
        public ListecModbusTCPCommunication(ListecConnectionParams par, IModbusLogger logger) :
            base(ListecModbusConnectionType.IP, logger)
        {
            this.ReadTimeout = par.ReadTimeout;
            this.WriteTimeout = par.WriteTimeout;
            this.Port = par.Port;
            this.IP = par.IP;
            this.Client = new TcpClient(this.IP, this.Port);
            this.Client.ReceiveTimeout = this.ReadTimeout;
            this.Client.SendTimeout = this.WriteTimeout;
        }

        /// <summary>
        /// Returns false when no master is created or the master reports not connected.
        /// </summary>
        public override bool InitCommunication()
        {
            this.Master = ModbusTCPMaster.CreateIp(this.Client, this.OnLog);
            if (this.Master == null)
            {
                return false;
            }
            return this.Master.CheckIfConnected();
        }

        public override void OnLog(Exception ex)
        {
            LogsTools.AddErrorToFileWithInnerExceptions("ListecModbusTCPCommunication " + this.IP + ": " + this.Port.ToString(), ex);
        }
    }
}
