/*
 * Drives Moxa ioLogik I/O modules through the MXIO_CS native calls and mirrors their channels onto
 * child Input and Output objects. MoxaInfo gives each model its output count, input count and the
 * module-type number the device must report. Moxa.ForceConnect opens a handle, checks it and
 * verifies the model. It then reads the output modes and the E1212 direction bits, marks the
 * children connected and starts a background thread that polls inputs, outputs and pulse outputs.
 * Commands from MoxaOutput and the polling reads share one handle, and every access to it is
 * serialized with lock(this). CheckErr turns each return code into at most one log, and it marks
 * the device disconnected on timeout or socket errors.
 */
using Logs.Enum;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Utilities.ExtensionMethods;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Any model not listed yields 0 from all three lookups. With 0 the channel loops are skipped,
    /// and the model check in ForceConnect compares the reported type against 0.
    /// </summary>
    public static class MoxaInfo
    {
        /// <summary>
        /// The output count sizes the mode query, the direction-bit loop and the output and pulse
        /// polls. For example, an E1212 has 8 outputs, and an E1210 has none, so those steps are
        /// skipped for it.
        /// </summary>
        public static int OutputNumber(MoxaModelType mt)
        {
            switch (mt)
            {
                case MoxaModelType.ioLogikE1210:
                    return 0;
                case MoxaModelType.ioLogikE1211:
                    return 16;
                case MoxaModelType.ioLogikE1212:
                    return 8;

                case MoxaModelType.iologikE1214:
                    return 6;
            }
            return 0;
        }
        /// <summary>
        /// The input count sizes the digital-input poll. An E1211 returns 0 here, so askInputState
        /// reads nothing for it.
        /// </summary>
        public static int InputNumber(MoxaModelType mt)
        {
            switch (mt)
            {
                case MoxaModelType.ioLogikE1210:
                    return 16;
                case MoxaModelType.ioLogikE1211:
                    return 0;
                case MoxaModelType.ioLogikE1212:
                    return 16;

                case MoxaModelType.iologikE1214:
                    return 6;
            }
            return 0;
        }
        /// <summary>
        /// ForceConnect compares this value with the module type that MXIO_GetModuleType reads
        /// back, and it refuses the connection when they differ.
        /// </summary>
        public static int MoxaModelNumber(MoxaModelType mt)
        {
            switch (mt)
            {
                case MoxaModelType.ioLogikE1210:
                    return 4624;
                case MoxaModelType.ioLogikE1211:
                    return 4625;
                case MoxaModelType.ioLogikE1212:
                    return 4626;

                case MoxaModelType.iologikE1214:
                    return 4628;
            }
            return 0;
        }
    }

    [Serializable]
    public class Moxa : SystemIP
    {
        /// <summary>
        /// The model selects the channel counts, the expected module number and the E1212-only
        /// direction handling.
        /// </summary>
        public MoxaModelType model { get; set; }
        /// <summary>
        /// Password holds a plain-text password. ForceConnect moves it into PasswordEncrypted
        /// before connecting and then clears it.
        /// </summary>
        public string Password { get; set; }
        public string PasswordEncrypted { get; set; }

        /// <summary>
        /// XmlIgnore keeps this computed property out of XML, so only Password and
        /// PasswordEncrypted are stored. The getter returns the plain Password if one is set, and
        /// otherwise decrypts PasswordEncrypted; an empty value or a failed decryption yields "".
        /// The setter encrypts the value into PasswordEncrypted, or clears it for an empty value,
        /// and always clears Password afterwards.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string DecryptedPassword
        {
            get
            {
                if (!string.IsNullOrEmpty(this.Password))
                    return this.Password;
                else if (string.IsNullOrEmpty(PasswordEncrypted))
                    return "";

                // A decryption failure is swallowed, and the connection attempt then goes ahead
                // with an empty password.
                try
                {
                    return Seldelor.Utilities.SimpleEncryptor.DecryptFromString(PasswordEncrypted);
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    PasswordEncrypted = "";
                else
                {
                    try
                    {
                        PasswordEncrypted = Seldelor.Utilities.SimpleEncryptor.EncryptToString(value);
                    }
                    catch
                    {
                        PasswordEncrypted = "";
                    }
                }

                // Clearing Password makes the getter fall back to the encrypted copy from now on.
                this.Password = "";
            }
        }         


        /// <summary>
        /// The native connect call writes the handle into this one-element array. The value 0 means
        /// no open handle, and CloseConnection relies on that.
        /// </summary>
        int[] hConnection = new int[1];
        /// <summary>
        /// The same timeout value is passed to both the connect call and the connection check.
        /// </summary>
        uint Timeout = 3000;

        public Moxa() { }
        public Moxa(string name, string ip, int port, MoxaModelType mt):base(name, ip, port)
        {            
            model = mt;
        }
        #region Connection
        /// <summary>
        /// Returns true only after the handle is open, the state is OK, the model matches and the
        /// mode reads succeed. The failure paths reached after a successful connect close the
        /// handle before returning false. Repeated connection errors are logged only while
        /// lastConnectionLogType is not already ConnectionError.
        /// </summary>
        protected override bool ForceConnect()
        {
            try
            {
                // Any plain-text password is migrated to its encrypted form before it is used.
                if (!string.IsNullOrEmpty(this.Password))
                    DecryptedPassword = this.Password;

                // A handle left open by a connection lost while polling is released first.
                CloseConnection();
                // The address and password are passed as UTF-8 bytes, and on success the handle
                // lands in hConnection[0].
                int iRet = MXIO_CS.MXEIO_E1K_Connect(System.Text.Encoding.UTF8.GetBytes(IP), (UInt16)Port, Timeout, hConnection, System.Text.Encoding.UTF8.GetBytes(DecryptedPassword));
                CheckErr(iRet, "MXEIO_E1K_Connect");
                if (iRet == 0)
                {
                    byte[] conState = new byte[1];
                    // Check connection status //
                    iRet = MXIO_CS.MXEIO_CheckConnection(hConnection[0], Timeout, conState);
                    CheckErr(iRet, "MXEIO_CheckConnection");
                    if (iRet == 0)
                    {
                        // State 0 is the only state that continues. States 1 and 2, and any other
                        // value, log an error and fall through to CloseConnection.
                        switch (conState[0])
                        {
                            case 0: // Connection is OK.
                                ushort[] mModeType = new ushort[1];
                                iRet = MXIO_CS.MXIO_GetModuleType(hConnection[0], 0, mModeType);
                                CheckErr(iRet, "MXIO_GetModuleType");
                                // If the reported module type does not equal the number for the
                                // configured model, the code stops here with a "Mismatched model"
                                // log.
                                if (mModeType[0] == MoxaInfo.MoxaModelNumber(model))
                                {
                                    byte nChannels = (byte)MoxaInfo.OutputNumber(model);
                                    if(nChannels>0)
                                    {
                                        byte startChannel = 0;
                                        ushort[] modes = new ushort[MoxaInfo.OutputNumber(model)];
                                        // A nonzero mode for channel i puts the child Output whose
                                        // Nb is i into pulse mode. Outputs with no matching child
                                        // are skipped.
                                        iRet = MXIO_CS.E1K_DO_GetModes(hConnection[0], startChannel, nChannels, modes);
                                        CheckErr(iRet, "E1K_DO_GetModes");
                                        if (iRet == 0)
                                        {
                                            for (int i = 0; i < nChannels; ++i)
                                            {
                                                bool pulseDO = (modes[i] != 0);
                                                Output op = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<Output>(this.Id).FirstOrDefault(x => x.Nb == i);
                                                if (op != null)
                                                {
                                                    (op as MoxaOutput).pulseMode = pulseDO;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            CloseConnection();
                                            return false;
                                        }
                                    }

                                    // Every IMoxaElement child is first set active. The E1212
                                    // branch below then deactivates one side of each shared
                                    // channel.
                                    resetMoxaChildrenActiveValue();
                                    // On the E1212, each of the first 8 channels is either an
                                    // output or an input, and bit i of the low byte of IOModes[0]
                                    // chooses which. For example, IOModes[0] = 5 (binary 101)
                                    // activates outputs 0 and 2 and the inputs with those numbers
                                    // are deactivated; the other six channels activate the input
                                    // and deactivate the output. Inputs 8 to 15 are never touched,
                                    // so they stay active.
                                    if (model == MoxaModelType.ioLogikE1212)
                                    {                                       
                                        uint[] IOModes = new uint[4];
                                        nChannels = 8;
                                        byte startChannelIO = 0;
                                        iRet = MXIO_CS.E1K_DIO_GetIOModes(hConnection[0], startChannelIO, nChannels, IOModes);
                                        CheckErr(iRet, "E1K_AI_ReadRaws");
                                        if (iRet == 0)
                                        {
                                            int outputNumber = MoxaInfo.OutputNumber(model);
                                            for(int i=0;i < outputNumber; i++ )
                                            {
                                                Output op = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<Output>(this.Id).FirstOrDefault(x => x.Nb == i);
                                                Input ip = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<Input>(this.Id).FirstOrDefault(x => x.Nb == i);
                                                if(((byte)IOModes[0]).IsBitSet(i))
                                                {
                                                    if (op != null && op is IMoxaElement)
                                                        (op as IMoxaElement).isActive = true;
                                                    if (ip != null && ip is IMoxaElement)
                                                        (ip as IMoxaElement).isActive = false;
                                                }
                                                else
                                                {
                                                    if (op != null && op is IMoxaElement)
                                                        (op as IMoxaElement).isActive = false;
                                                    if (ip != null && ip is IMoxaElement)
                                                        (ip as IMoxaElement).isActive = true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            CloseConnection();
                                            return false;
                                        }
                                    }
                                        

                                    // The connection is logged and the active children are marked
                                    // connected before the polling thread starts. If IsConnected
                                    // is still false when that thread starts, its loop ends
                                    // without polling.
                                    AddLogAndSetDeviceState(LogType.Connection, null);
                                    SetAllChildrenDefaultState(true);
                                    StartAskingForStateAndEvents();                                    

                                    return true;
                                }
                                else
                                {
                                    // Checking lastConnectionLogType keeps repeated attempts from
                                    // logging the same error until some other log type has been
                                    // recorded.
                                    if (lastConnectionLogType != LogType.ConnectionError)
                                        AddLogAndSetDeviceState(LogType.ConnectionError, Translation.dictionary.Instance["Mismatched model"]);
                                }
                                break;
                            case 1:
                                if (lastConnectionLogType != LogType.ConnectionError)
                                    AddLogAndSetDeviceState(LogType.ConnectionError, Translation.dictionary.Instance["Unknown error"]);
                                break;
                            case 2:
                                if (lastConnectionLogType != LogType.ConnectionError)
                                    AddLogAndSetDeviceState(LogType.ConnectionError, Translation.dictionary.Instance["Connection timeout"]);
                                break;
                            default:
                                if (lastConnectionLogType != LogType.ConnectionError)
                                    AddLogAndSetDeviceState(LogType.ConnectionError, Translation.dictionary.Instance["Unknown error"]);
                                break;
                        }
                    }
                    CloseConnection();
                }
            }
            catch (Exception e)
            {
                // Exceptions reach the device log only once in a row, but they are always written
                // to the error file.
                if (lastConnectionLogType != LogType.ConnectionError)
                {
                    AddLogAndSetDeviceState(LogType.ConnectionError, Translation.dictionary.Instance["Error"] + ": " + e);
                }
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("Moxa Force Connect: ", e);
            }
            return false;
        }
        #endregion

        #region States
        /// <summary>
        /// Each successful connect starts a new background thread. Being a background thread, it
        /// does not keep the process alive.
        /// </summary>
        private void StartAskingForStateAndEvents()
        {
            System.Threading.Thread t = new System.Threading.Thread(new System.Threading.ThreadStart(AskingForStatesAndEvents));
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>
        /// The loop polls inputs, then outputs, then pulse outputs, about every 100 ms. IsConnected
        /// is read again before each step, so the cycle stops part-way once it turns false.
        /// </summary>
        private void AskingForStatesAndEvents()
        {
            while (this.IsConnected)
            {
                System.Threading.Thread.Sleep(100);
                if (this.IsConnected)
                    askInputState();

                if (this.IsConnected)
                    askOutputState();

                if (this.IsConnected)
                    askOutputPulseState();
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Starts the pulse on the single channel nb by writing a nonzero start status for one
        /// channel. The lock keeps this native call from overlapping a poll or CloseConnection on
        /// the shared handle.
        /// </summary>
        public void TurnOnPulseOutput(int nb)
        {
            byte nCh = (byte)nb;
            byte nChannels = 1;
            System.UInt32 Pulse = 65535;
            int iRet = 0;
            lock (this)
            {
                iRet = MXIO_CS.E1K_Pulse_SetStartStatuses(hConnection[0], nCh, nChannels, Pulse);
            }
            CheckErr(iRet, "E1K_DO_Writes");
        }

        /// <summary>
        /// Stops the pulse on channel nb by writing a zero start status for that one channel.
        /// </summary>
        public void TurnOffPulseOutput(int nb)
        {
            byte nCh = (byte)nb;
            byte nChannels = 1;
            System.UInt32 Pulse = 0;
            int iRet = 0;
            lock (this)
            {
                iRet = MXIO_CS.E1K_Pulse_SetStartStatuses(hConnection[0], nCh, nChannels, Pulse);
            }
            CheckErr(iRet, "E1K_DO_Writes");
        }

        /// <summary>
        /// Switches the plain digital output nb on by writing a nonzero value for that one channel.
        /// </summary>
        public void TurnOnOutput(int nb)
        {
            byte nCh = (byte)nb;
            byte nChannels = 1;
            System.UInt32 DO_Val = 65535;
            int iRet = 0;
            lock (this)
            {
                iRet = MXIO_CS.E1K_DO_Writes(hConnection[0], nCh, nChannels, DO_Val);
            }
            CheckErr(iRet, "E1K_DO_Writes");
        }

        /// <summary>
        /// Switches the plain digital output nb off by writing zero for that one channel.
        /// </summary>
        public void TurnOffOutput(int nb)
        {
            byte nCh = (byte)nb;
            byte nChannels = 1;
            System.UInt32 DO_Val = 0;
            int iRet = 0;
            lock (this)
            {
                iRet = MXIO_CS.E1K_DO_Writes(hConnection[0], nCh, nChannels, DO_Val);
            }
            CheckErr(iRet, "E1K_DO_Writes");
        }
        #endregion

        #region Logs

        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> logs = new List<LogType> { LogType.DeviceError };
                logs.AddRange(base.PossibleLogTypes);
                return logs;
            }
        }

        /// <summary>
        /// Success returns at once, and any other code is turned into translated text. At most one
        /// log is built, and the last assignment wins. For example, the first socket disconnect
        /// builds a DeviceError log, marks the device and its children disconnected, and then
        /// replaces that log with a Disconnection log unless the connection is permanent.
        /// </summary>
        public void CheckErr(int iRet, string szFunctionName)
        {
            String strErr = "MXIO_OK";
            switch (iRet)
            {
                case Init.MXIO_ERR_ILLEGAL_FUNCTION:
                    strErr = Translation.dictionary.Instance["Illegal function"];
                    break;
                case Init.MXIO_ERR_ILLEGAL_DATA_ADDRESS:
                    strErr = Translation.dictionary.Instance["Illegal data address"];
                    break;
                case Init.MXIO_ERR_ILLEGAL_DATA_VALUE:
                    strErr = Translation.dictionary.Instance["Illegal data value"];
                    break;
                case Init.MXIO_ERR_SLAVE_DEVICE_FAILURE:
                    strErr = Translation.dictionary.Instance["Slave device failure"];
                    break;
                case Init.MXIO_ERR_SLAVE_DEVICE_BUSY:
                    strErr = Translation.dictionary.Instance["Slave device busy"];
                    break;
                case Init.MXIO_ERR_TIMEOUT:
                    strErr = Translation.dictionary.Instance["Connection timeout"];
                    break;
                case Init.MXIO_ERR_INITIAL_SOCKETS_FAIL:
                    strErr = Translation.dictionary.Instance["Initial socekts fail"];
                    break;
                case Init.MXIO_ERR_CREATING_SOCKET_ERROR:
                    strErr = Translation.dictionary.Instance["Creating socket error"];
                    break;
                case Init.MXIO_ERR_BAD_RESPONSE:
                    strErr = Translation.dictionary.Instance["Bad response"];
                    break;
                case Init.MXIO_ERR_SOCKET_DISCONNECT:
                    strErr = Translation.dictionary.Instance["Socket disconnected"];
                    break;
                case Init.MXIO_ERR_MODBUS_PROTOCOL:
                    strErr = Translation.dictionary.Instance["Protocol error"];
                    break;
                case Init.MXIO_ERR_SLOT_OUT_OF_RANGE:
                    strErr = Translation.dictionary.Instance["Slot out of range"];
                    break;
                case Init.MXIO_ERR_CHANNEL_OUT_OF_RANGE:
                    strErr = Translation.dictionary.Instance["Channel out of range"];
                    break;
                case Init.MXIO_ERR_FUNCTION_NOT_SUPPORT:
                    strErr = Translation.dictionary.Instance["Function not support"];
                    break;
                case Init.MXIO_ERR_OUTPUT_VALUE_OUT_OF_RANGE:
                    strErr = Translation.dictionary.Instance["Output value out of range"];
                    break;
                case Init.MXIO_ERR_INPUT_VALUE_OUT_OF_RANGE:
                    strErr = Translation.dictionary.Instance["Input value out of range"];
                    break;
                case Init.MXIO_ERR_OK:
                    return;
                default:
                    strErr = Translation.dictionary.Instance["Error number"] + ": " + iRet.ToString();
                    break;
            }
            DeviceLog log = null;
            // A DeviceError is logged only if the previous log was not one. Timeout, 4002 and 2007
            // are excluded because the branches below handle them.
            if(lastConnectionLogType != LogType.DeviceError && iRet != Init.MXIO_ERR_TIMEOUT && iRet != 4002 && iRet != 2007)
                log = new DeviceLog(LogType.DeviceError, this, Name, strErr, System.DateTime.Now, true);
            // Timeout, 4002 and socket disconnect mark the device and all its children as not
            // connected. That state change is what the polling loop's IsConnected checks follow.
            switch (iRet)
            {
                case Init.MXIO_ERR_TIMEOUT:
                case 4002:
                case Init.MXIO_ERR_SOCKET_DISCONNECT:
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
                    SetAllChildrenDefaultState(false);
                    if(lastConnectionLogType != LogType.Disconnection && !ifPermanentConnection)
                        log = new DeviceLog(LogType.Disconnection, this, Name, strErr, System.DateTime.Now, true);
                    break;
            }
            // Code 2007 is logged as a "Password error" ConnectionError, once until another log
            // type intervenes.
            if (iRet == 2007 && lastConnectionLogType != LogType.ConnectionError)
                log = new DeviceLog(LogType.ConnectionError, this, Name, Translation.dictionary.Instance["Password error"], System.DateTime.Now, true);

            // The logged type is remembered so the same condition is not logged again on the next
            // call.
            if (log != null)
            {
                SingletonBase<Kernel, Kernel.KernelFactory>.Instance.AddLog(log);
                lastConnectionLogType = log.LType;
            }
        }

        #endregion

        #region private
        /// <summary>
        /// Disconnects only a nonzero handle and then zeroes it, so a second call does nothing.
        /// Holding the lock stops a command or poll from using the handle while it is being
        /// released.
        /// </summary>
        private void CloseConnection()
        {
            lock (this)
            {
                if (hConnection[0] != 0)
                    MXIO_CS.MXEIO_Disconnect(hConnection[0]);
                hConnection[0] = 0;
            }
        }
        private void resetMoxaChildrenActiveValue()
        {
            foreach (AppObject ao in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(this.Id))
            {
                if (ao is IMoxaElement)
                    (ao as IMoxaElement).isActive = true;
            }
        }
        /// <summary>
        /// With true, only the active IMoxaElement children are marked connected. With false, every
        /// IMoxaElement child is marked disconnected whatever its isActive value.
        /// </summary>
        private void SetAllChildrenDefaultState(bool value)
        {
            foreach (AppObject ao in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectsForParentId(this.Id))
            {
                if (ao is IMoxaElement && ((ao as IMoxaElement).isActive || !value))
                {
                    SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ao, State.connected, value.BoolToInt());
                }
            }
        }
        /// <summary>
        /// A single read returns all output bits in DO_Vals[0]. Bit j set means output j is on: val
        /// is true when the bit is clear, and the state is set to !val. For example, a value of 6
        /// (binary 110) sets outputs 1 and 2 on. Outputs in pulse mode are skipped here because
        /// askOutputPulseState updates them.
        /// </summary>
        private void askOutputState()
        {
            byte nStartChannel = 0;
            byte nChannels = (byte)MoxaInfo.OutputNumber(model);
            if(nChannels>0)
            { 
                uint[] DO_Vals = new uint[1];
                int iRet = 0;
                lock (this)
                {
                    iRet = MXIO_CS.E1K_DO_Reads(hConnection[0], nStartChannel, nChannels, DO_Vals);
                }
                CheckErr(iRet, "E1K_DO_Reads");
                if (iRet == 0)
                {
                    int i = 0;
                    int j = 0;
                    while ( i < nChannels)
                    {
                        // i and j always advance together, so the bit tested is the channel number
                        // itself.
                        bool val = (((long)DO_Vals[0] & (1 << j)) == 0);
                        Output op = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<Output>(this.Id).FirstOrDefault(x => x.Nb == i);
                        if (op != null && !(op as MoxaOutput).pulseMode)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(op, State.on, !val);
                        }
                        i++;
                        j++;
                    }
                }
            }                        
        }
        /// <summary>
        /// Same bit scheme as askOutputState, applied to the digital inputs. Bit i set turns on the
        /// child Input whose Nb is i.
        /// </summary>
        private void askInputState()
        {
            byte nStartChannel = 0;
            byte nChannels = (byte)MoxaInfo.InputNumber(model);
            if(nChannels > 0)
            { 
                int iRet = 0;
                uint[] DI_Vals = new uint[1];
                lock (this)
                {
                    iRet = MXIO_CS.E1K_DI_Reads(hConnection[0], nStartChannel, nChannels, DI_Vals);
                }
                CheckErr(iRet, "E1K_DI_Reads");
            
                if (iRet == 0)
                {
                    int i = 0;
                    int j = 0;
                    while (i < nChannels)
                    {
                        bool val = (((long)DI_Vals[0] & (1 << j)) == 0);
                        Input ip = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<Input>(this.Id).FirstOrDefault(x => x.Nb == i);
                        if (ip != null)
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(ip, State.on, !val);
                        i++;
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the pulse start bits for all outputs. It updates only the outputs in pulse mode,
        /// using the same rule where a set bit means on.
        /// </summary>
        private void askOutputPulseState()
        {
            byte nChannels = (byte)MoxaInfo.OutputNumber(model);
            if(nChannels > 0)
            {
                byte startChannel = 0;
                uint[] pulse = new uint[1];
                int iRet = 0;
                lock (this)
                {
                    iRet = MXIO_CS.E1K_Pulse_GetStartStatuses(hConnection[0], startChannel, nChannels, pulse);
                }
                CheckErr(iRet, "E1K_Pulse_GetStartStatuses");
                if (iRet == 0)
                {
                    int i = 0;
                    int j = 0;
                    while (i < nChannels)
                    {
                        bool val = (((long)pulse[0] & (1 << j)) == 0);
                        Output op = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetSystemElemsOfType<Output>(this.Id).FirstOrDefault(x => x.Nb == i);
                        if (op != null && (op as MoxaOutput).pulseMode)
                        {
                            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(op, State.on, !val);
                        }
                        i++;
                        j++;
                    }
                }
            }            
        }
        #endregion

        /// <summary>
        /// The device and its children are marked disconnected before the handle is released. The
        /// base Disconnect runs last.
        /// </summary>
        public override bool Disconnect()
        {
            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
            SetAllChildrenDefaultState(false);
            CloseConnection();
            return base.Disconnect();
        }
    }

    /// <summary>
    /// The input channel of a Moxa. Its display name is "Name | Nb", and it adds the on state to
    /// the base states.
    /// </summary>
    [Serializable]
    public class MoxaInput : Input, IMoxaElement
    {
        public MoxaInput()
        {

        }

        public override string DisplayName
        {
            get
            {
                return Name + " | " + Nb;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> states = new List<State> { State.on };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        /// <summary>
        /// Set during ForceConnect. Only active children are marked connected on connect.
        /// </summary>
        public bool isActive { get; set; }
    }

    [Serializable]
    public class MoxaOutput : Output, IMoxaElement
    {
        public MoxaOutput()
        {

        }

        public override string DisplayName
        {
            get
            {
                return Name + " | " + Nb;
            }
        }

        /// <summary>
        /// Acts only when the parent is a Moxa and this output is connected. pulseMode chooses
        /// between starting or stopping a pulse and a direct digital write. Order kinds other than
        /// turnOn and turnOff are ignored.
        /// </summary>
        internal override void DoCommand(Order order)
        {
            AppObject parent = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(this.ParentId);
            if (parent is Moxa)
            {
                switch (order.Kind)
                {
                    case OrderKind.turnOn:
                        if(!pulseMode)
                        {
                            if (IsConnected)
                                ((parent as Moxa)).TurnOnOutput(this.Nb);
                        }
                        else if(IsConnected)
                            ((parent as Moxa)).TurnOnPulseOutput(this.Nb);                        
                        break;
                    case OrderKind.turnOff:
                        if (!pulseMode)
                        {
                            if (IsConnected)
                                ((parent as Moxa)).TurnOffOutput(this.Nb);
                        }
                        else if (IsConnected)
                            ((parent as Moxa)).TurnOffPulseOutput(this.Nb);
                        break;
                }
            }
        }

        public bool isActive { get; set; }
        /// <summary>
        /// Set at connect time from the output modes the device reports. It decides which poll
        /// updates this output and which command DoCommand sends.
        /// </summary>
        public bool pulseMode { get; set; }

        /// <summary>
        /// Only turnOff and turnOn are offered, and these match the two kinds DoCommand handles.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return new List<Order> {  new Order(OrderKind.turnOff), new Order(OrderKind.turnOn) };
            }
        }
    }
}
