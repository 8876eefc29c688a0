/*
 * A ValbeBex card that may expire, giving an ExpirationDate alongside the CanExpire flag.
 */
using System;

namespace Calsavex.NIS.Common.Cards
{
    public interface IValbeBexCard : ICard
    {
        bool CanExpire { get; }
        DateTime ExpirationDate { get; }
    }
}
