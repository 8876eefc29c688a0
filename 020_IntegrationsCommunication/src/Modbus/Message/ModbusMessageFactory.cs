/*
 * Builds a typed response from a frame whose byte 0 is the unit address and byte 1 the function
 * code. Codes 1 and 2 share one parser type, 3 and 4 share the register parser, and 5, 6 and 16
 * each get their own type. Any other code returns null without parsing. Exception replies go
 * through the separate method, which always parses as ModbusExceptionResponce.
 */
namespace IntegrationsCommunication.Modbus.Message
{
    public static class ModbusMessageFactory
    {
        #region methods
        public static IModbusMessage CreateModbusMessageResponse(byte[] frame)
        {
            IModbusMessage message = null;
            byte functionCode = frame[1];
            switch (functionCode)
            {
                case 1:
                case 2:

                    message = new ReadCoilsInputsResponse();
                    break;

                case 3:
                case 4:

                    message = new ReadHoldingInputRegistersResponse();
                    break;
                case 5:

                    message = new WriteSingleCoil();
                    break;

                case 6:

                    message = new WriteSingleRegister();
                    break;


                case 16:

                    message = new WriteMultipleRegisterResponse();
                    break;

            }

            if (message != null) message.Initialize(frame);

            return message;
        }


        public static IModbusMessage CreateModbusExceptionResponce(byte[] frame)
        {

            var message = new ModbusExceptionResponce();
            message.Initialize(frame);
            return message;
        }
        #endregion
    }
}
