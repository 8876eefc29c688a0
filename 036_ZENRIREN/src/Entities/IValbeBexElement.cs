/*
 * Base element contract. The identifiable form adds Nb, which the interlock and anti-passback
 * commands turn into bit Nb-1.
 */
using System;

namespace ZENRIREN.Entities
{
    public interface IValbeBexElement
    {
        Int64 ContID { get; set; }
        Int64 Id { get; set; }
        string Name { get; set; }
        void SetConnected();
        void SetDisconnected();
    }

    public interface IValbeBexElementIdentifiable : IValbeBexElement
    {
        int Nb { get; set; }
    }
}
