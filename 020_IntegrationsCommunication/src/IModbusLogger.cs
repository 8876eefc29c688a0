/*
 * Logging sink with an informational channel and an exception-carrying error channel.
 */
namespace IntegrationsCommunication
{
    public interface IModbusLogger
    {
        void Information(string log);
        void Error(string text, System.Exception ex);
    }
}
