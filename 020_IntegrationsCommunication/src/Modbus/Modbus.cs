namespace IntegrationsCommunication.Modbus
{
    public static class Modbus
    {
        /// <summary>
        /// Время ожидания после получения кода ошибки о занятости устройства
        /// </summary>
        public const int DefaultWaitToRetryMiliseconds = 250;

        /// <summary>
        /// Код ошибки, когда устройство занято
        /// </summary>
        public const byte SlaveDeviceBusy = 6;

        public const string NewLine = "\r\n";
    }
}
