/*
 * Declares four ObvariaExpander subclasses, one per FLE number, that pass name, parent id and the
 * JSON description straight to the base constructor. Each also lists the same element,
 * notification and device interfaces.
 */
using System;
using System.Xml.Serialization;
using Obvaria.Configuration;
using Obvaria.Events;
using Obvaria.Interfaces;
using Obvaria.States;
using IntegrationsCommunication.SNMP;
using Lextm.SharpSnmpLib;
using Logs;
using Logs.Enum;
using Translation;
using Utilities;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Expander variants differ only by type; every behaviour and JSON mapping comes from
    /// ObvariaExpander.
    /// </summary>
    [Serializable]
    public class ObvariaExpanderFLE08 : ObvariaExpander, Obvaria.Interfaces.IObvariaElement, INotifyStateAndElement, Obvaria.Interfaces.IObvariaDevice
    {
        /// <summary>
        /// The parameterless constructor allows creation without arguments, as deserialization
        /// needs.
        /// </summary>
        public ObvariaExpanderFLE08()
        {
        }
        
        /// <summary>
        /// All mapping from ObvariaJSONExpander happens in the base constructor, so this one has no
        /// body of its own.
        /// </summary>
        public ObvariaExpanderFLE08(string name, long parentId, ObvariaJSONExpander jsonExpander) :base(name, parentId, jsonExpander)
        {
            
        }
    }

    /// <summary>
    /// Same pass-through shape as ObvariaExpanderFLE08, with no added members.
    /// </summary>
    [Serializable]
    public class ObvariaExpanderFLE07 : ObvariaExpander, Obvaria.Interfaces.IObvariaElement, INotifyStateAndElement, Obvaria.Interfaces.IObvariaDevice
    {
        public ObvariaExpanderFLE07()
        {

        }

        public ObvariaExpanderFLE07(string name, long parentId, ObvariaJSONExpander jsonExpander) : base(name, parentId, jsonExpander)
        {
    
        }

    }

    [Serializable]
    public class ObvariaExpanderFLE06 : ObvariaExpander, Obvaria.Interfaces.IObvariaElement, INotifyStateAndElement, Obvaria.Interfaces.IObvariaDevice
    {
        public ObvariaExpanderFLE06()
        {
        }

        public ObvariaExpanderFLE06(string name, long parentId, ObvariaJSONExpander jsonExpander) : base(name, parentId, jsonExpander)
        {
            
        }

    }

    [Serializable]
    public class ObvariaExpanderFLE03 : ObvariaExpander, Obvaria.Interfaces.IObvariaElement, INotifyStateAndElement, Obvaria.Interfaces.IObvariaDevice
    {
        public ObvariaExpanderFLE03()
        {

        }

        public ObvariaExpanderFLE03(string name, long parentId, ObvariaJSONExpander jsonExpander) : base(name, parentId, jsonExpander)
        {
            
        }

    }
}
