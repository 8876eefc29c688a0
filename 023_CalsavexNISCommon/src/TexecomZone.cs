/*
 * Represents one Texecom zone as an NIS multi-detector that knows its zone type and the partition
 * numbers it belongs to. Bypass and unbypass orders are forwarded to the parent Texecom object
 * while the zone is not armed. AllPartitionsAreArmed looks up the partitions under the same parent
 * and reports whether all of them are armed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using IntegrationsCommunication.Texecom;
using System.Linq;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Адаптер Texecom на зону NIS
    /// </summary>
    [Serializable]
    public class TexecomZone : DetectorMulti
    {
        public TexecomZoneType ZoneType { get; set; }
        /// <summary>
        /// Конструктор для десериализации
        /// </summary>
        public TexecomZone() { }
        public TexecomZone(string name, long parentId, ZoneInformation zoneInformation) : base(name, parentId, zoneInformation.ZoneNumber)
        {
            ZoneType = zoneInformation.ZoneType;
            Partitions = zoneInformation.Partitions;
        }
        internal override void DoCommand(Order order)
        {
            // Orders are ignored if the parent id does not resolve to a Texecom object.
            if (AppObjects.Instance.GetAppObjectById(ParentId) is Texecom texecom)
            {
                // An armed zone accepts neither order, and other order kinds are ignored.
                if (!HasActive(State.armed))
                {
                    switch (order.Kind)
                    {
                        case OrderKind.bypass: texecom.BypassZone(DetectorNb); break;
                        case OrderKind.unbypass: texecom.UnbypassZone(DetectorNb); break;
                    }
                }
            }
        }
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            // Only the partitions and zone type are copied, and only when the other object is also
            // a TexecomZone; actualiseNames is not used here.
            if (anotherAppObject is TexecomZone)
            {
                Partitions = (anotherAppObject as TexecomZone).Partitions;
                ZoneType = (anotherAppObject as TexecomZone).ZoneType;
            }
        }
        /// <summary>
        /// Возможные логи - фиксированы
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Tamper logs are listed first, ahead of the base types.
                List<LogType> list = new List<LogType>() { LogType.LogTamper };
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }
        /// <summary>
        /// Возможные состояния - фиксированы
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                List<State> list = new List<State>() { State.bypass, State.sabotage };
                list.AddRange(base.PossibleStates);
                return list;
            }
        }
        /// <summary>
        /// Возможные команды - фиксированы
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<Order> PossibleOrders
        {
            get
            {
                // Only bypass and unbypass are offered; base orders are not included.
                return new List<Order>() { new Order(OrderKind.bypass), new Order(OrderKind.unbypass) };
            }
        }
        /// <summary>
        /// Partitions of the same parent panel whose numbers appear in this zone's Partitions.
        /// </summary>
        private List<TexecomPartition> PartitionsList => AppObjects.Instance.
            GetSystemElemsOfType<TexecomPartition>(ParentId).
            FindAll(x => Partitions.Contains(x.PartitionNb));
        [XmlIgnore]
        public bool AllPartitionsAreArmed
        {
            get
            {
                // A zone with no matching partitions reports true because the loop never runs.
                foreach (TexecomPartition partition in PartitionsList)
                {
                    if (!partition.HasActive(State.armed))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
