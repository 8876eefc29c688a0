using Quasaren.Common.Base;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// A connection that counts the bytes it sends and receives.
    /// </summary>
    public interface IBandwidthInfo
    {
        Bandwidth SendingStats { get; }
        Bandwidth ReceivingStats { get; }
    }
}
