using IntegrationsCommunication.SNMP;
using Lextm.SharpSnmpLib;
using Logs;
using Logs.Enum;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Management;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Klasa ObvariaCentralUnitInput
    /// </summary>
    [Serializable]
    public class ObvariaCentralUnitInput : ObvariaInput
    {
        #region Konstruktory

        /// <summary>
        /// Konstruktor
        /// </summary>
        public ObvariaCentralUnitInput()
        {
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="jsonIODevice"></param>
        public ObvariaCentralUnitInput(string name, long parent, ObvariaJSONInput jsonIODevice) : base(name, parent, jsonIODevice)
        {
        }

        #endregion

        /// <summary>
        /// Właściwośc tylko do odczytu
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            // Passes the base log types through unchanged; this input adds no log kinds of its
            // own.
            get
            {
                return base.PossibleLogTypes;
            }
        }

        /// <summary>
        /// Wykonuje polecenie
        /// </summary>
        /// <param name="order"></param>
        internal override void DoCommand(Order order)
        {
            // Adds no behaviour of its own; every order goes to the base input handling.
            base.DoCommand(order);
        }

        /// <summary>
        /// Właściwośc tylko do odczytu
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                return base.PossibleOrders;
            }
        }

        /// <summary>
        /// Właściwośc tylko do odczytu
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Builds a fresh list on every read, so callers can't alter the base set; adds the
                // unit-error and synchronization states on top of it.
                List<State> list = new List<State>();
                list.AddRange(base.PossibleStates);
                list.Add(State.flmError);
                list.Add(State.synchronized);

                return list;
            }
        }
    }
}
