/*
 * Declares a numbered Listec element with a fixed kind, a connected-state setter and a state
 * setter that takes a 16-bit value with its ListecCommandTag.
 */
using System;

using Calsavex.NIS.Common.Listec;

namespace Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo
{
    public interface IListecElement
    {
        int Nb { get; set; }
        Boolean SetConnectedState(bool value);
        ListecElementType ElemType { get; }
        bool SetElementState(UInt16 data, ListecCommandTag command);
    }
}
