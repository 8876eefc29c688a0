/*
 * Exposes a read-only name and description, plus a settable host address and server path.
 */
using Quasaren.Common.Base;

namespace Quasaren.Common.Interfaces
{
    public interface IWebConfig
    {
        string Name { get; }
        string Description { get; }
        AddressIP HostIP { get; set; }
        string ServerPath { get; set; }

    }
}
