/*
 * Contract exposing one read-write flag, ACountersSend, on a server configuration.
 */
namespace Quasaren.Common.Base.Net
{
    public interface IQuasarenAditionalServerConfigure
    {
        bool ACountersSend { get; set; }
    }
}
