using System;

namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Prezentuje obecny stan rejestratora lokalnego (lub zdalnego, nierejestrujacego ale udost¹pniajacego indeksy)
    /// </summary>
    public interface IRecorderInfo
    {
        /// <summary>
        /// Read-only view of a recorder, used both for local recorders and remote ones that only
        /// share their index.
        /// </summary>
        bool IsOpen { get; }
        DateTime RecordFrom { get; }
        DateTime RecordTo { get; }
        double UsagePercent { get; }
    }
}
