/*
 * Base for a Listec Modbus link, either RTU over serial or IP over TCP, holding the ModbusMaster
 * that does the register reads and writes. Subclasses set up the transport, build the master in
 * InitCommunication and list the centrals that share the link. StartListening then starts one
 * background thread that polls each connected central for states and, where supported,
 * temperatures while the master stays connected. Disconnect closes the master and port only once
 * AllCentralDisconnected reports that no central on the link is still connected, and from then on
 * the object no longer starts polling.
 */
namespace Calsavex.NIS.Common.Essential.Integrations.Listec
{
    using Calsavex.NIS.Common.Listec;
    using IntegrationsCommunication;
    using IntegrationsCommunication.Modbus;
    using IntegrationsCommunication.Modbus.Commonn;
    using IntegrationsCommunication.Modbus.Message;
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Net.Sockets;
    using System.Threading;

    public abstract class ListecModbusCommunication
    {
        public ModbusMaster Master { get; set; }
        public ListecModbusConnectionType ConnectionType { get; private set; }
        public int ReadTimeout { get; set; }
        public int WriteTimeout { get; set; }

        /// <summary>
        /// Used in the polling thread name; subclasses append their COM port or IP.
        /// </summary>
        protected virtual string CommunicationName
        {
            get
            {
                return EnumHelper.Description(this.ConnectionType);
            }
        }

        /// <summary>
        /// Only the connection type is stored here; subclasses set the timeouts and transport.
        /// </summary>
        public ListecModbusCommunication(ListecModbusConnectionType connectionType, IModbusLogger logger)
        {
            this.ConnectionType = connectionType;
        }

        /// <summary>
        /// The master is closed before the subclass closes its own port or client.
        /// </summary>
        protected void CloseConnection()
        {
            if (Master != null)
            {
                Master.Close();
            }
            this.ClosePort();
        }

        protected abstract void ClosePort();
        public abstract void OnLog(Exception ex);
        public abstract bool IsTheSameConnection(ListecConnectionParams p);

        /// <summary>
        /// False while no master exists, otherwise the master's own connection check.
        /// </summary>
        public bool CheckIfConnected
        {
            get
            {
                if (this.Master == null)
                {
                    return false;
                }

                return this.Master.CheckIfConnected();
            }
        }

        private Thread ConnectionThrread;
        private Thread StateThrread;
        private Thread TemperatureThrread;

        /// <summary>
        /// Set by Disconnect and never cleared, so it ends GetState and makes later StartListening
        /// calls on this object do nothing.
        /// </summary>
        private bool isClosing;
        private bool connectActive;
        /// <summary>
        /// Guards against a second polling thread: set when the thread starts and cleared only when
        /// GetState ends with an exception.
        /// </summary>
        private bool stateActive;
        private bool temperatureActive;

        protected abstract bool AllCentralDisconnected();

        public abstract List<long> GetCentrals();

        public abstract bool InitCommunication();

        /// <summary>
        /// The thread is a background thread, so it does not keep the process alive; its name is
        /// "State " plus the communication name.
        /// </summary>
        private void InitState()
        {
            if (!this.stateActive)
            {
                this.stateActive = true;
                this.StateThrread = new Thread(new ThreadStart(this.GetState));
                this.StateThrread.IsBackground = true;
                this.StateThrread.Name = "State " + this.CommunicationName;
                this.StateThrread.Start();
            }
        }

        /// <summary>
        /// Each pass takes the current central ids in GetCentrals order and asks each connected
        /// central without a permanent connection for states, then for temperatures if it can
        /// measure them. A failed state or temperature request breaks off the pass, and the next
        /// pass starts again from the first central. The loop ends when isClosing is set or the
        /// master reports disconnected. Ids no longer found in AppObjects are skipped.
        /// </summary>
        private void GetState()
        {
            try
            {
                while (!isClosing)
                {
                    if (!this.CheckIfConnected)
                    {
                        break;
                    }

                    List<long> l = GetCentrals();
                    if (l != null)
                    {
                        foreach (long id in l)
                        {
                            if (isClosing || !this.CheckIfConnected)
                            {
                                break;
                            }

                            AppObject app = AppObjects.Instance.GetAppObjectById(id);
                            if (app != null)
                            {
                                // The cast assumes every listed id belongs to a ListecCentral; any
                                // other object raises InvalidCastException, which the catch below
                                // logs.
                                ListecCentral c = (ListecCentral)app;
                                // Centrals flagged ifPermanentConnection are not polled by this
                                // thread.
                                if (!c.ifPermanentConnection)
                                {
                                    if (c.IsConnected)
                                    {
                                        if (c.AskForStates())
                                        {
                                            if (c.CanMeasureTemperature())
                                            {
                                                if (!c.AskForTemperatures())
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Clearing the flag after an exception lets a later StartListening start a fresh
                // polling thread.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec Modbus GetState", ex);
                this.stateActive = false;
            }
        }

        /// <summary>
        /// Does nothing while any central on this link still reports connected.
        /// </summary>
        public void Disconnect()
        {
            if (AllCentralDisconnected())
            {
                this.CloseConnection();
                this.isClosing = true;
                this.connectActive = false;
            }
        }

        /// <summary>
        /// Starts polling only when the object is not closing and the master is connected. On an
        /// exception it first calls Disconnect, which still closes only if all centrals are
        /// disconnected, and then logs the error.
        /// </summary>
        public void StartListening()
        {
            try
            {
                if (!this.isClosing && this.CheckIfConnected)
                {
                    this.InitState();
                }
            }
            catch (Exception ex)
            {
                this.Disconnect();
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Listec Modbus StartListening", ex);
            }
        }

        /// <summary>
        /// Returns null and sets errCode to -1 cast to the code enum when no master exists;
        /// otherwise returns the master's response, with errCode filled in by the master.
        /// </summary>
        public IModbusMessage WriteRegisters(byte SlaveAddress, ListecCommandTag tag, ushort register, ushort[] data, ref CommunicationModbusExceptionCode errCode, IModbusLogger l)
        {
            IModbusMessage response = null;
            if (this.Master != null)
            {
                response = this.Master.WriteMultipleRegister(SlaveAddress, register, data, ref errCode, l);
            }
            else
            {
                errCode = (CommunicationModbusExceptionCode)(-1);
            }
            return response;
        }

        /// <summary>
        /// Returns an empty array with code Unknown when no master exists. Exceptions are rethrown
        /// after code is set: a ModbusSlaveException's slave code is translated into the
        /// communication error code, and any other error takes the master's error code.
        /// </summary>
        public ushort[] ReadData(byte SlaveAddress, ListecCommandTag tag, ushort register, ushort count, ref CommunicationModbusExceptionCode code, IModbusLogger l)
        {
            ushort[] result = new ushort[0];
            IModbusMessage response = null;
            try
            {
                if (this.Master != null)
                {
                    result = this.Master.ReadDataFromHoldingInputRegisters(SlaveAddress, register, count, ref code, l);
                }
                else
                {
                    code = CommunicationModbusExceptionCode.Unknown;
                }
            }
            catch (Exception ex)
            {
                ModbusSlaveException me = ex as ModbusSlaveException;
                if (me != null)
                {
                    code = ModbusMaster.TranslateModbusErrorsToCommunicationError((ModbusExceptionCode)(int)me.SlaveExceptionCode);
                    throw;
                }
                else if (this.Master != null)
                {
                    code = Master.GetErrorCode(response);
                }
                else
                {
                    code = CommunicationModbusExceptionCode.Unknown;
                }
                throw;
            }
            return result;
        }
    }
}
