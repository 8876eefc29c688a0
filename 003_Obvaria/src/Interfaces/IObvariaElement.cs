/*
 * Sets the contract each element meets: identity fields, SNMP object lists, and calls to raise a
 * state change or set the connected state.
 */
using Obvaria.Events;
using Obvaria.Configuration;
using System.Collections.Generic;

namespace Obvaria.Interfaces
{
    public interface IObvariaElement : INotifyStateAndElement
    {
        string OID { get; set; }
        string Name { get; set; }
        /// <summary>
        /// It has only a getter, yet callers can still change the returned list itself.
        /// </summary>
        List<string> PossibleSNMPObjects { get; }
        List<ObvariaOID> ObvariaSNMPData { get; set; }
        List<ObvariaOID> ObvariaOIDStates();
        ObvariaElementType ObvariaElement { get; set; }
        long ObvariaDeviceId { get; set; }
        void RaiseStateChanged(ObvariaStateEvent e);
        void SetConnectedState(bool val);
    }
}
