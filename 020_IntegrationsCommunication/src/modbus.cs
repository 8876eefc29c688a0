/*
 * Wraps a Modbus communication object in read and write calls. Each call builds a request, sends
 * it through WriteAndRead, returns the response message and reports the outcome as a
 * CommunicationModbusExceptionCode through a ref parameter. Every call can log its request and
 * response through an IModbusLogger. ModbusLogger implements that interface and passes the text to
 * LogsTools, into a named log when Name is set. Failures are both reported and propagated: a
 * ModbusSlaveException has its code translated, any other exception falls back to the
 * response-based code, and the exception is then rethrown. The ReadData helpers unwrap a response
 * into a ushort array.
 */
using IntegrationsCommunication.Modbus;
using IntegrationsCommunication.Modbus.Commonn;
using IntegrationsCommunication.Modbus.Message;
using IntegrationsCommunication.Modbus.Protocol;
using Utilities;
using System;
using System.Linq;


namespace IntegrationsCommunication
{
    /// <summary>
    /// The log target is chosen per call: a non-empty Name sends text to that named log together
    /// with CreateFile; otherwise the default LogsTools overloads are used and CreateFile is not
    /// passed.
    /// </summary>
    [Serializable]
    public class ModbusLogger : IModbusLogger
    {

        /// <summary>
        /// Construction without arguments turns CreateFile on, while the named constructor leaves
        /// it off unless asked.
        /// </summary>
        public ModbusLogger() 
        {
            CreateFile = true;
        }
        public bool CreateFile { get; set; }
        public ModbusLogger(string name, bool createFile = false)
        {
            Name = name;
            CreateFile = createFile;
        }

        public string Name { get; set; }

        public void Error(string text, Exception ex)
        {
            if (!String.IsNullOrEmpty(Name))
            {
                LogsTools.AddErrorToFileWithInnerExceptions(text, ex, Name, CreateFile);
            }
            else
            {
                
                LogsTools.AddErrorToFileWithInnerExceptions(text, ex);
            }
        }

        public void Information(string log)
        {
            if (!String.IsNullOrEmpty(Name))
            {
                LogsTools.AddLogToFile(log, Name, CreateFile);
            }
            else
            {

                LogsTools.AddLogToFile(log);
            }
        }
    }

    /// <summary>
    /// Holds one communication object. Built with the public parameterless constructor it holds
    /// none, so Close does nothing, CheckIfConnected returns false and every request throws
    /// InvalidOperationException.
    /// </summary>
    [Serializable]
    public abstract class ModbusMaster
    {
        
        protected Modbus.ModbusCommunication modbusMaster;
        public Action<Exception> OnReportLogException;
        public ModbusMaster()
        {
           
        }

        internal ModbusMaster(Modbus.ModbusCommunication modbusCommunication)
        {
            modbusMaster = modbusCommunication;
            // Copies the delegate the communication object holds at this moment; later assignments
            // to either field do not reach the other.
            OnReportLogException = modbusMaster.OnReportLogException;
        }

        public void Close()
        {
            if (modbusMaster != null)
                modbusMaster.Close();
        }

        public bool CheckIfConnected()
        {
            if (modbusMaster == null)
                return false;
            else
            {
                return modbusMaster.CheckIfConnected();
            }
        }

        /// <summary>
        /// Sets errorCode from the response: NoError, ModbusOtherError, or NoResponse when
        /// WriteAndRead returns null. The response log lines run only when no exception escaped.
        /// </summary>
        public IModbusMessage ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints, ref CommunicationModbusExceptionCode errorCode, IModbusLogger Logger = null)
        {
            IModbusMessage res = null;
            try
            {

                // This exception is caught below like any other, so errorCode becomes NoResponse
                // before it is rethrown.
                if (modbusMaster == null)
                    throw new InvalidOperationException("ModbusMaster is not initialize");

                // A blank line and a dashed separator mark the start of each coil read in the log.
                if (Logger != null)
                    Logger.Information(Environment.NewLine);
                if (Logger != null)
                    Logger.Information("-----------------------------------");
                if (Logger != null)
                    Logger.Information(String.Format("request read coils slave:{0} StartAdress:{1} numberOfpoints:{2}", slaveAddress, startAddress, numberOfPoints));
                // The response is returned undecoded; ReadDataFromCoils extracts its values.
                ReadCoilsInputsRequest request = new ReadCoilsInputsRequest(Modbus.ModbusFunctionCODE.ReadCoils, slaveAddress, startAddress, numberOfPoints);
                res = modbusMaster.WriteAndRead(request, Logger);
                errorCode = GetErrorCode(res);

            }
            catch (Exception err)
            {
                // A slave exception carries the device's own code, which is translated. Any other
                // failure takes the code derived from res, which is still null if WriteAndRead
                // threw, giving NoResponse. The bare throw keeps the original stack trace.
                var slaveErr = err as Modbus.Commonn.ModbusSlaveException;
                if (slaveErr != null)
                {
                    errorCode = TranslateModbusErrorsToCommunicationError((ModbusExceptionCode)slaveErr.SlaveExceptionCode);
                    throw;
                }
                errorCode = GetErrorCode(res);
                throw;
            }

            if (res != null)
            {
                if (Logger != null)
                    Logger.Information("response " + res.ToString() + " error code " + errorCode.ToString());
            }
            else
            {
                if (Logger != null)
                    Logger.Information("response null error code " + errorCode.ToString());
            }

            return res;
        }

        public ushort[] ReadDataFromCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints, ref 
            CommunicationModbusExceptionCode errorCode,IModbusLogger Logger = null)
        {

            // errorCode is set by ReadCoils, and any exception from it passes straight to the
            // caller.
            IModbusMessage resp = ReadCoils(slaveAddress, startAddress, numberOfPoints, ref errorCode, Logger);
            ushort[] data = GetDataFromResponse(resp);
            if (data == null)
            {
                errorCode = CommunicationModbusExceptionCode.NoResponse;
                if (Logger != null)
                    Logger.Information("Response Data  errorCode:" + errorCode.ToString());
            }
            else
            {
                if (Logger != null)
                    Logger.Information("Response Data [" + String.Join(",", data) + "] errorCode:" + errorCode.ToString());
            }
            return data;
        }

        /// <summary>
        /// These are distinct powers of two. Being public static and not readonly, any assignment
        /// changes them for all code that uses ModbusMaster.
        /// </summary>
        public static ushort BlockVal = 1;
        public static ushort UnblockVal = 2;
        public static ushort TestOn = 4;
        public static ushort TestOff = 8;

        /// <summary>
        /// Follows the ReadCoils pattern, but logs the response inside the try and also writes the
        /// request to the console.
        /// </summary>
        public IModbusMessage ReadHoldingInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, ref 
            CommunicationModbusExceptionCode errorCode,IModbusLogger Logger = null)
        {
            IModbusMessage res = null;
            try
            {

                if (modbusMaster == null)
                    throw new InvalidOperationException("ModbusMaster is not initialize");

                if (Logger != null)
                    Logger.Information(String.Format("request read holding input slave:{0} StartAdress:{1} numberOfpoints:{2}", slaveAddress, startAddress, numberOfPoints));
                ReadHoldingInputRegistersRequest request = new ReadHoldingInputRegistersRequest(Modbus.ModbusFunctionCODE.ReadHoldingRegister, slaveAddress, startAddress, numberOfPoints);
                Console.WriteLine(request.ToString());
                res = modbusMaster.WriteAndRead(request, Logger);
                errorCode = GetErrorCode(res);
                if (res != null)
                {
                    if (Logger != null)
                        Logger.Information("response " + res.ToString() + " error code " + errorCode.ToString());
                }
                else
                {
                    if (Logger != null)
                        Logger.Information("response null error code " + errorCode.ToString());
                }
            }
            catch (Exception err)
            {
                var slaveErr = err as Modbus.Commonn.ModbusSlaveException;
                if (slaveErr != null)
                {
                    errorCode = TranslateModbusErrorsToCommunicationError((ModbusExceptionCode)slaveErr.SlaveExceptionCode);
                    throw;
                }
                errorCode = GetErrorCode(res);
                throw;
            }
            return res;
        }

        /// <summary>
        /// Request and response logging match ReadCoils, without the blank line and separator
        /// ReadCoils writes first.
        /// </summary>
        public IModbusMessage ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, ref 
            CommunicationModbusExceptionCode errorCode,IModbusLogger Logger = null)
        {
            IModbusMessage res = null;
            try
            {

                if (modbusMaster == null)
                    throw new InvalidOperationException("ModbusMaster is not initialize");

                if (Logger != null)
                    Logger.Information(String.Format("request read input slave:{0} StartAdress:{1} numberOfpoints:{2}", slaveAddress, startAddress, numberOfPoints));
                // Reuses the holding-register request type with the ReadInputRegister function
                // code; that code is the only difference from ReadHoldingInputRegisters.
                ReadHoldingInputRegistersRequest request = new ReadHoldingInputRegistersRequest(Modbus.ModbusFunctionCODE.ReadInputRegister, slaveAddress, startAddress, numberOfPoints);
                res = modbusMaster.WriteAndRead(request, Logger);
                errorCode = GetErrorCode(res);

            }
            catch (Exception err)
            {
                var slaveErr = err as Modbus.Commonn.ModbusSlaveException;
                if (slaveErr != null)
                {
                    errorCode = TranslateModbusErrorsToCommunicationError((ModbusExceptionCode)slaveErr.SlaveExceptionCode);
                    throw;
                }
                errorCode = GetErrorCode(res);
                throw;
            }

            if (res != null)
            {
                if (Logger != null)
                    Logger.Information("response " + res.ToString() + " error code " + errorCode.ToString());
            }
            else
            {
                if (Logger != null)
                    Logger.Information("response null error code " + errorCode.ToString());
            }

            return res;
        }

        /// <summary>
        /// A null response means NoResponse; otherwise the message's own ExceptionCode is
        /// translated.
        /// </summary>
        public CommunicationModbusExceptionCode GetErrorCode(IModbusMessage resp)
        {
            CommunicationModbusExceptionCode errorCode = CommunicationModbusExceptionCode.NoError;
            if (resp != null)
            {
                errorCode = TranslateModbusErrorsToCommunicationError(resp.ExceptionCode);
            }
            else
            {
                errorCode = CommunicationModbusExceptionCode.NoResponse;
            }

            return errorCode;
        }

        /// <summary>
        /// errorCode is set by ReadHoldingInputRegisters and then overwritten with NoResponse when
        /// the data array is null.
        /// </summary>
        public ushort[] ReadDataFromHoldingInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, ref 
            CommunicationModbusExceptionCode errorCode,IModbusLogger Logger = null)
        {

            IModbusMessage resp = ReadHoldingInputRegisters(slaveAddress, startAddress, numberOfPoints, ref errorCode, Logger);
            ushort[] data = GetDataFromResponse(resp);
            if (data == null)
            {
                errorCode = CommunicationModbusExceptionCode.NoResponse;
                if (Logger != null)
                    Logger.Information("Response Data  errorCode:" + errorCode.ToString());
            }
            else
            {
                if (Logger != null)
                    Logger.Information("Response Data [" + String.Join(",", data) + "] errorCode:" + errorCode.ToString());
            }
            return data;
        }

        public ushort[] ReadDataFromInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints, ref 
            CommunicationModbusExceptionCode errorCode,IModbusLogger Logger = null)
        {

            IModbusMessage resp = ReadInputRegisters(slaveAddress, startAddress, numberOfPoints, ref errorCode, Logger);
            ushort[] data = GetDataFromResponse(resp);
            if (data == null)
            {
                // A code already set by the read is kept, and only NoError is replaced with
                // NoResponse.
                errorCode = errorCode == CommunicationModbusExceptionCode.NoError ? CommunicationModbusExceptionCode.NoResponse : errorCode;
                if (Logger != null)
                    Logger.Information("Response Data  errorCode:" + errorCode.ToString());
            }
            else
            {
                if (Logger != null)
                    Logger.Information("Response Data [" + String.Join(",", data) + "] errorCode:" + errorCode.ToString());
            }
            return data;
        }

        /// <summary>
        /// Takes Data according to the response type: holding or input register responses, coil or
        /// input responses, and WriteSingleCoil messages. A null response, null Data or any other
        /// type yields the one-element array {0}, so only the errorCode set by the read tells that
        /// apart from a real reading of 0.
        /// </summary>
        public ushort[] GetDataFromResponse(IModbusMessage response)
        {

            if (response != null)
            {
                ReadHoldingInputRegistersResponse holdResp = response as ReadHoldingInputRegistersResponse;
                if (holdResp != null)
                {
                    if (holdResp.Data != null)
                    {
                        return holdResp.Data.ToArray();
                    }
                }
                else
                {
                    ReadCoilsInputsResponse coilsinputresp = response as ReadCoilsInputsResponse;
                    if (coilsinputresp != null)
                    {
                        if (coilsinputresp.Data != null)
                        {
                            return coilsinputresp.Data.ToArray();
                        }
                    }
                    else
                    {
                        WriteSingleCoil writesingle = response as WriteSingleCoil;
                        if (writesingle != null)
                        {
                            if (writesingle.Data != null)
                            {
                                return writesingle.Data.ToArray();
                            }
                        }
                        else
                        {
                            return new ushort[] { 0 };
                        }
                    }
                }
            }

            return new ushort[] { 0 };
        }


        /// <summary>
        /// Builds a WriteSingleCoil message from the boolean value. The message returned by
        /// WriteAndRead is passed back unchanged, and GetDataFromResponse recognizes that type.
        /// </summary>
        public IModbusMessage WriteSingleCoil(byte slaveAddress, ushort startAddress, bool val, ref 
            CommunicationModbusExceptionCode errorCode,IModbusLogger Logger = null)
        {
            IModbusMessage res = null;
            try
            {

                if (modbusMaster == null)
                    throw new InvalidOperationException("ModbusMaster is not initialize");

                if (Logger != null)
                    Logger.Information(String.Format("write single coil slave:{0} StartAdress:{1} value:{2}", slaveAddress, startAddress, val));
                WriteSingleCoil request = new WriteSingleCoil(slaveAddress, startAddress, val);
                res = modbusMaster.WriteAndRead(request, Logger);
                errorCode = GetErrorCode(res);

            }
            catch (Exception err)
            {
                var slaveErr = err as Modbus.Commonn.ModbusSlaveException;
                if (slaveErr != null)
                {
                    errorCode = TranslateModbusErrorsToCommunicationError((ModbusExceptionCode)slaveErr.SlaveExceptionCode);
                    throw;
                }
                errorCode = GetErrorCode(res);
                throw;
            }

            if (res != null)
            {
                if ( Logger != null)
                    Logger.Information("response "+ res.ToString()+" error code "+errorCode.ToString());
            }
            else
            {
                if (Logger != null)
                    Logger.Information("response null error code " + errorCode.ToString());
            }

            return res;
        }

        /// <summary>
        /// Returns the response as soon as it is non-null, so a successful write writes no response
        /// log line. With a null response it logs that and returns null.
        /// </summary>
        public IModbusMessage WriteSingleRegister(byte slaveAddress, ushort startAddress, ushort value, ref 
            CommunicationModbusExceptionCode code,IModbusLogger Logger = null)
        {
            IModbusMessage res = null;
            try
            {
                if (modbusMaster == null)
                    throw new InvalidOperationException("ModbusMaster is not initialize");
                if (Logger != null)
                    Logger.Information(String.Format("write single register slave:{0} StartAdress:{1} value:{2}", slaveAddress, startAddress, value));
                WriteSingleRegister request = new WriteSingleRegister(slaveAddress, startAddress, value);
                res = modbusMaster.WriteAndRead(request, Logger);
                code = GetErrorCode(res);
                if (res != null)
                {
                    return res;
                }


            }
            catch (Exception err)
            {
                var slaveErr = err as Modbus.Commonn.ModbusSlaveException;
                if (slaveErr != null)
                {
                    code = TranslateModbusErrorsToCommunicationError((ModbusExceptionCode)slaveErr.SlaveExceptionCode);
                    throw;
                }
                code = GetErrorCode(res);
                throw;
            }

            if (res != null)
            {
                if (Logger != null)
                    Logger.Information("response " + res.ToString() + " error code " + code.ToString());
            }
            else
            {
                if (Logger != null)
                    Logger.Information("response null error code " + code.ToString());
            }

            return null;
        }

        /// <summary>
        /// Same flow as WriteSingleRegister, writing the whole values array, starting at
        /// startAddress, in one request.
        /// </summary>
        public IModbusMessage WriteMultipleRegister(byte slaveAddress, 
            ushort startAddress, ushort[] values, ref 
            CommunicationModbusExceptionCode code,IModbusLogger Logger = null)
        {
            
            IModbusMessage res = null;
            try
            {
                if (modbusMaster == null)
                    throw new InvalidOperationException("ModbusMaster is not initialize");
                if (Logger != null)
                    Logger.Information(String.Format("write multiple register slave:{0} StartAdress:{1} values:[{2}]", slaveAddress, startAddress, String.Join("",values)));
                // values are wrapped in a RegisterCollection that the request carries.
                WriteMultipleRegisterRequest request = new WriteMultipleRegisterRequest(slaveAddress,startAddress,new IntegrationsCommunication.Modbus.Data.RegisterCollection(values));
                res = modbusMaster.WriteAndRead(request, Logger);
                code = GetErrorCode(res);
                if (res != null)
                {
                    return res;
                }


            }
            catch (Exception err)
            {
                var slaveErr = err as Modbus.Commonn.ModbusSlaveException;
                if (slaveErr != null)
                {
                    code = TranslateModbusErrorsToCommunicationError((ModbusExceptionCode)slaveErr.SlaveExceptionCode);
                    throw;
                }
                code = GetErrorCode(res);
                throw;
            }

            if (res != null)
            {
                if (Logger != null)
                    Logger.Information("response " + res.ToString() + " error code " + code.ToString());
            }
            else
            {
                if (Logger != null)
                    Logger.Information("response null error code " + code.ToString());
            }

            return null;
        }

        /// <summary>
        /// Every Modbus exception code other than NoError collapses to ModbusOtherError, so the
        /// specific code is lost.
        /// </summary>
        public static CommunicationModbusExceptionCode TranslateModbusErrorsToCommunicationError(ModbusExceptionCode response)
        {
            if (response == ModbusExceptionCode.NoError)
                return CommunicationModbusExceptionCode.NoError;
            return CommunicationModbusExceptionCode.ModbusOtherError;
        }
    }
}
