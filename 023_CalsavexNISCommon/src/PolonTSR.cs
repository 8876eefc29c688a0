/*
 * Describes a system element that carries a number, a loop number and an I/O type, and that can
 * also report damage.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Logs.Enum;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// ТСР-с дополнительным исполнительным устройством PZB-6000
    /// </summary>
    [Serializable()]
    public class PolonTSR : SystemElem
    {
        /// <summary>
        /// Порядковый номер ТСР-с
        /// </summary>
        public int Nb { get; set; }

        /// <summary>
        /// Номер контура, в котором расположен элемент
        /// </summary>
        public int LoopNb { get; set; }
        /// <summary>
        /// Тип Входа-Выхода
        /// </summary>
        public PolonIOType IOType { get; set; }
        /// <summary>
        /// Parameterless constructor for serialization. Nb, LoopNb and IOType stay at their
        /// defaults until they are set.
        /// </summary>
        public PolonTSR()
        {
        }

        [XmlIgnore()]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Damage is the only state added here, listed ahead of whatever SystemElem already
                // reports.
                var states = new List<State>() 
                {
                    State.damage
                };
                states.AddRange(base.PossibleStates);
                return states;
            }
        }

        [XmlIgnore()]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // The matching log types are the zone damage start and end. The base types follow
                // them.
                var logTypes = new List<LogType>()
                {
                LogType.zoneDamage,
                LogType.zoneDamageEnd
                };
                logTypes.AddRange(base.PossibleLogTypes);
                return logTypes;
            }
        }
    }
}
