/*
 * Serializable summary of one SNMP listener binding: its endpoint, an active flag, and the
 * concurrent map of assigned devices from string keys to long values, kept as the constructor
 * receives it.
 */
using System;
using System.Collections.Concurrent;
using System.Net;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class SNMPListenerBindingShortDetails
        
    {
        public IPEndPoint EndPoint { get; set; }

        public bool IsActive { get; set; }

        public ConcurrentDictionary<string, long> AssignedDevices { get; set; }
       
        public SNMPListenerBindingShortDetails(IPEndPoint end,bool active, ConcurrentDictionary<string, long> dic)
        {
            EndPoint = end;
            IsActive = active;
            AssignedDevices = dic;
        }
    }

}
