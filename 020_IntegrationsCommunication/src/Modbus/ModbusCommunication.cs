using IntegrationsCommunication.Modbus.Commonn;
using IntegrationsCommunication.Modbus.Message;
using System;
using System.Threading;

namespace IntegrationsCommunication.Modbus
{
    /// <summary>
    /// One request and its reply over a transport (TCP, serial RTU or serial ASCII). Subclasses
    /// frame the message for the wire and read the reply back; the exchange itself is here.
    /// </summary>
    [Serializable]
    public abstract class ModbusCommunication
    {
        /// <summary>
        /// How many times a request is sent while the slave answers that it is busy.
        /// </summary>
        private const int Retries = 3;

        private readonly object exchangeLock = new object();

        public Action<Exception> OnReportLogException;

        public abstract bool CheckIfConnected();

        public abstract void Close();

        protected abstract void Write(IModbusMessage message, IModbusLogger Logger);

        protected abstract void ClearStream();

        protected abstract IModbusMessage ReadResponce(IModbusLogger Logger);

        protected virtual IModbusMessage CreateModbusMessage(byte[] frame, IModbusLogger Logger)
        {
            return CreateModbusResponse(frame, Logger);
        }

        /// <summary>
        /// frame starts with the slave address and the function code; a function code with the
        /// exception bit set gives a ModbusExceptionResponce.
        /// </summary>
        protected virtual IModbusMessage CreateModbusResponse(byte[] frame, IModbusLogger Logger)
        {
            if (frame == null || frame.Length < 2)
                throw new System.IO.IOException("Modbus response frame is too short.");

            if (frame[1] > ModbusConst.ExceptionOffset)
                return ModbusMessageFactory.CreateModbusExceptionResponce(frame);

            return ModbusMessageFactory.CreateModbusMessageResponse(frame);
        }

        /// <summary>
        /// True when the reply read belongs to an earlier request, so the next one is read.
        /// </summary>
        internal virtual bool OnShouldRetryResponse(IModbusMessage request, IModbusMessage response)
        {
            return false;
        }

        /// <summary>
        /// Sends the request and returns the slave's reply. A busy slave is asked again after
        /// Modbus.DefaultWaitToRetryMiliseconds; any other exception reply throws
        /// ModbusSlaveException. A reply to this request is checked against it.
        /// </summary>
        public IModbusMessage WriteAndRead(IModbusMessage request, IModbusLogger Logger)
        {
            lock (exchangeLock)
            {
                for (int attempt = 1; ; attempt++)
                {
                    ClearStream();
                    Write(request, Logger);

                    IModbusMessage response = ReadResponce(Logger);
                    while (response != null && OnShouldRetryResponse(request, response))
                        response = ReadResponce(Logger);

                    if (response != null && response.FunctionCode > ModbusConst.ExceptionOffset)
                    {
                        if ((byte)response.ExceptionCode == Modbus.SlaveDeviceBusy && attempt < Retries)
                        {
                            Thread.Sleep(Modbus.DefaultWaitToRetryMiliseconds);
                            continue;
                        }
                        throw new ModbusSlaveException(response);
                    }

                    IModbusRequest typedRequest = request as IModbusRequest;
                    if (typedRequest != null && response != null && response.FunctionCode == request.FunctionCode)
                        typedRequest.ValidateResponse(response);

                    return response;
                }
            }
        }
    }
}
