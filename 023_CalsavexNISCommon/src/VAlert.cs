/*
 * Connects a VAlert system to a serial port and turns incoming text packets into alarm and
 * sabotage states and logs on its lines and sensors. ForceConnect opens a VAlertConnection and
 * then starts a background thread that runs Read. Read repeatedly waits in TryReadMultipleBytes
 * for at least one package of text, then parses it, for as long as IsConnected holds. Disconnect
 * closes the port before it aborts that thread. State changes and logs go through the Kernel
 * singleton, and lines and sensors are fetched from the AppObjects singleton on each access.
 */
using IntegrationsCommunication.SerialPortBase;
using Logs;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class VAlert : CommonSystem
    {
        [NonSerialized]
        Thread thread;
        /// <summary>
        /// Package length in characters: TryReadMultipleBytes waits until at least this many have
        /// arrived, and Read drops this many after each parsed packet.
        /// </summary>
        readonly int packageRecive = 66;
        [NonSerialized]
        VAlertConnection vAlertConnection;
        /// <summary>
        /// Same file name as VAlertConnection.ErrorLogFileName. ForceConnect logs through that
        /// field and Read through this one, so both end up in one file.
        /// </summary>
        internal static readonly string ErrorLogFileName = "V-alert.log";

        public override LicenseOption getLicenseOption()
        {
            return LicenseOption.Valert;
        }

        public VAlert()
        { }
        public VAlert(string name, int port, int baudRate) : base(name)
        {
            COMPortNumber = port;
            BaudRate = baudRate;
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes // rozpoznawane typy logów
        {
            get
            {
                // The base list is copied before the removal, so only the returned list loses
                // connectionLost.
                List<LogType> logTypes = new List<LogType>(base.PossibleLogTypes);
                logTypes.Remove(LogType.connectionLost);
                return logTypes;
            }
        }

        public int COMPortNumber { get; set; }
        public int BaudRate { get; set; }

        /// <summary>
        /// For example, COMPortNumber 3 gives "COM3".
        /// </summary>
        private string COMPortName { get { return string.Format("COM{0}", COMPortNumber); } }

        public override bool Disconnect()
        {
            // The thread is aborted only when a connection object exists; the reading thread is
            // started only after one has been created.
            if (vAlertConnection != null)
            {
                vAlertConnection.CloseConnection();

                if ((thread != null) && thread.IsAlive)
                {
                    thread.Abort();
                }
            }

            // Runs whether or not a connection existed: this system, its children and its sensors
            // are marked disconnected before the base class disconnects.
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
            SetAllChildren(false);
            return base.Disconnect();
        }
        protected override bool ForceConnect()
        {
            try
            {
                // The connection object is created once and reused on later reconnect attempts.
                if (vAlertConnection == null)
                    vAlertConnection = new VAlertConnection();
                VAlertOpenConnectionStatus result = vAlertConnection.OpenConnection(COMPortName, this.BaudRate);
                if (result == VAlertOpenConnectionStatus.Succeed)
                {
                    AddLogAndSetDeviceState(LogType.connected, null);
                    // The reading thread starts, and the children are marked connected, only after
                    // the port has opened.
                    StartReadingThread(Read);
                    SetAllChildren(true);
                    return true;
                }
                else
                {
                    // connectionFailed is logged only when the previous connection log was of a
                    // different type, so a run of failed attempts produces one log; the status
                    // name is recorded with it.
                    if (lastConnectionLogType != LogType.connectionFailed)
                        this.AddLogAndSetDeviceState(LogType.connectionFailed, result.ToString());
                }
            }
            catch (Exception ex)
            {
                // An exception is only written to the error file; no state or log is set, and the
                // method returns false.
                LogsTools.AddLogToFile(ex.ToString(), VAlertConnection.ErrorLogFileName);
            }
            return false;
        }
        void StartReadingThread(Action action)
        {
            // A background thread does not keep the process alive; the field holds the thread so
            // that Disconnect can abort it.
            thread = new Thread(action.Invoke) { IsBackground = true };
            thread.Start();
        }

        private void Read()
        {
            String stringResult = String.Empty;
            try
            {
                while (IsConnected)
                {
                    // A false result means a read error; the system and its children are then
                    // marked disconnected and the thread ends.
                    if (!vAlertConnection.TryReadMultipleBytes(out stringResult, packageRecive))
                    {
                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
                        SetAllChildren(false);
                        return;
                    }
                    while (stringResult.Length > 0)
                    {
                        String packeet = String.Empty;
                        try
                        {
                            // A packet is the 24 characters that start at the first 'Z'. With no
                            // 'Z', IndexOf gives -1 and Substring throws, as it also does when
                            // fewer than 24 characters follow. The catch below then logs the error
                            // and drops the buffer.
                            packeet = stringResult.Substring(stringResult.IndexOf('Z'), 24);
                            int indexSens = 0;
                            int indexLine = 0;
                            // A packet that contains "ALARM" names a sensor; any other packet is
                            // treated as sabotage on a line.
                            if (packeet.Contains("ALARM"))
                            {
                                // The sensor number is read from characters 15–17 and the line
                                // number from characters 5–6; "012" at 15 gives sensor 12. A
                                // failed TryParse leaves the index at 0.
                                int.TryParse(packeet.Substring(15, 3), out indexSens);
                                int.TryParse(packeet.Substring(5, 2), out indexLine);

                                foreach (var sensor in this.ThisSensors)
                                {
                                    // A sensor must match both its own number and its parent
                                    // line's number, so equal sensor numbers on different lines
                                    // are told apart. The break below limits the alarm to the
                                    // first match.
                                    if (sensor.Number == indexSens && this.Lines.Find(x => x.Id == sensor.ParentId).Number == indexLine)
                                    {
                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(sensor, State.alarmProgram, true);
                                        string message = String.Empty;
                                        message = (Texts.Sensor + " " + dictionary.Instance["onThisLineNumber"] +" "+ indexLine + ", "+dictionary.Instance["triggered an alarm"]);
                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.alarm, sensor, sensor.Name, message, DateTime.Now, null));
                                        break;
                                    }

                                }
                            }
                            else
                            {
                                // Here the line number is three characters, 5–7, unlike the two
                                // characters in alarm packets. Every line with that number gets
                                // sabotage, because this loop does not break.
                                int.TryParse(packeet.Substring(5, 3), out indexLine);
                                foreach (var line in this.Lines)
                                {
                                    if (line.Number == indexLine)
                                    {
                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(line, State.sabotage, true);
                                        string message = Texts.CutLine;
                                        SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(new Alarm(LogType.sabotage, line, line.Name, message, DateTime.Now, null));
                                    }

                                }
                            }
                            // One package length is dropped from the buffer wherever the 'Z' was.
                            // If fewer than packageRecive characters remain, Substring throws and
                            // the catch clears the buffer.
                            stringResult = stringResult.Substring(packageRecive);
                        }
                        catch (Exception ex)
                        {
                            LogsTools.AddLogToFile("\r\n COMPortName: " + COMPortName + "\r\n BaudRate: " + BaudRate.ToString() +
                                "\r\n " + ex.ToString() +
                                "\r\n Reply: " + stringResult.Length.ToString() + " - " + stringResult +
                                    "\r\n Packet: " + packeet.Length.ToString() + " - " + packeet, ErrorLogFileName);
                            // Clearing the buffer ends the inner loop, so one bad packet discards
                            // the rest of that batch.
                            stringResult = String.Empty;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception that escapes the loop is logged and ends the reading thread without
                // any change to the connected state.
                LogsTools.AddLogToFile("\r\n COMPortName: " + COMPortName + "\r\n BaudRate: " + BaudRate.ToString() +
                    "\r\n " + ex.ToString() +
                    "\r\n Reply: " + stringResult.Length.ToString() + " - " + stringResult, ErrorLogFileName);
            }
        }

        /// <summary>
        /// Sensors are found through the lines rather than directly under this system, so their
        /// connected state is set here after the base call.
        /// </summary>
        protected override void SetAllChildren(bool condition)
        {
            base.SetAllChildren(condition);
            ThisSensors.ForEach(x => SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(x, State.connected, condition));
        }

        /// <summary>
        /// Fetched on every access: the VAlertLine elements whose parent is this system's Id.
        /// </summary>
        internal List<VAlertLine> Lines { get { return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<VAlertLine>(Id); } }
        internal List<VAlertSensor> ThisSensors
        {
            get
            {
                // A sensor belongs to this system when its ParentId is the Id of one of this
                // system's lines.
                IEnumerable<long> sensorsIDs = this.Lines.Select(x => x.Id);
                return SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection.OfType<VAlertSensor>().Where(x => sensorsIDs.Contains(x.ParentId)).ToList();
            }
        }
    }
}
