/*
 * Provides a typed EventArgs wrapper and filters objects by owner for a restricted client type. A
 * Full client type passes everything through. Any other type keeps only IOwner objects whose Owner
 * equals that type. FilterByIntegration applies this rule in place to a message's Value, using
 * FilteredValue to handle single objects and the known list types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Utilities;
using Utilities.Communication;

namespace Calsavex.NIS.Common.ClientSide
{
    /// <summary>
    /// Wraps one value of any type so it can be raised through EventHandler; ClientSide uses it for
    /// state change packets.
    /// </summary>
    public class GenericEventArgs<T> : EventArgs
    {
        private readonly T _EventData;

        public GenericEventArgs(T eventData)
        {
            this._EventData = eventData;
        }

        public T EventData
        {
            get { return _EventData; }
        }
    }

    public static class ClientsRestrictionsTools
    {
        /// <summary>
        /// Full returns the input list itself. Otherwise a new list is built, and items that do not
        /// implement IOwner are dropped.
        /// </summary>
        public static IEnumerable<T> ObjectListFilter<T>(IEnumerable<T> list, ClientType clientType)
        {
            if (clientType == ClientType.Full)
                return list;
            List<T> returnList = new List<T>();
            foreach (var item in list)
            {
                if (item is IOwner && (item as IOwner).Owner == (clientType))
                    returnList.Add(item);
            }
            return returnList.AsEnumerable();
        }
        /// <summary>
        /// Overwrites msg.Value, so a single object owned by another client type becomes null in
        /// the message itself.
        /// </summary>
        public static void FilterByIntegration(this Message msg, ClientType integrationType)
        {
            msg.Value = FilteredValue(msg.Value, integrationType);
        }
        private static object FilteredValue(object value, ClientType integrationType)
        {
            if (integrationType == ClientType.Full)
                return value;
            if (value is IOwner)
            {
                if ((value as IOwner).Owner == (integrationType))
                    return value;
                return null;
            }
            // List<AppObject> is tested before IEnumerable<AppObject> so the result stays a List.
            // Values of any type not listed are returned unfiltered.
            if (value is List<AppObject>)
                return ObjectListFilter(value as List<AppObject>, integrationType).ToList();
            if (value is IEnumerable<AppObject>)
                return ObjectListFilter(value as IEnumerable<AppObject>, integrationType);
            if (value is List<Panel>)
                return ObjectListFilter(value as List<Panel>, integrationType);
            if (value is List<Schedule>)
                return ObjectListFilter(value as List<Schedule>, integrationType);
            if (value is List<ActionTrigger>)
                return ObjectListFilter(value as List<ActionTrigger>, integrationType);
            if (value is List<NumericVariableBase>)
                return ObjectListFilter(value as List<NumericVariableBase>, integrationType);
            if (value is List<VirtualZoneComposition>)
                return ObjectListFilter(value as List<VirtualZoneComposition>, integrationType);
            return value;
        }
    }

}
