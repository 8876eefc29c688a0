/*
 * Server settings contract that is its own IConfiguration type and adds one bool flag.
 */
using Quasaren.Common.Interfaces.GeneralClassInterface;

namespace Quasaren.Common.Interfaces.ServerSettings
{
    public interface IQuasarenServerSettings : IConfiguration<IQuasarenServerSettings>
    {
        bool ACountersSend { get; set; }
    }
}
