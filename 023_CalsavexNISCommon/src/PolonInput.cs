/*
 * Forms the base for Polon loop inputs, adding the loop number, input number and I/O type to
 * Input. It sets the state and log-type lists that the control, EKS, EWK and UCS6000 inputs start
 * from. Those subclasses trim or extend the lists by value and address their packets with LoopNb,
 * Nb and InpNb.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;
using Newtonsoft.Json;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PolonInput : Input
    {
        //Не удалять set -нужеы для рефлексии!!!
        public int LoopNb { get; set; }
        /// <summary>
        /// Index of the input within its device. The shorter constructor leaves it at 0, and the
        /// longer one takes it from its caller.
        /// </summary>
        public int InpNb { get; set; }
        /// <summary>
        /// I/O type given at construction.
        /// </summary>
        public PolonIOType IOType { get; set; }

        public PolonInput() { }
        /// <summary>
        /// Used for devices addressed without an input index, so InpNb is set to 0.
        /// </summary>
        public PolonInput(string name, int nb, long parentId, int loopNb,  PolonIOType ioType) : base(name, nb, parentId)
        {
            LoopNb = loopNb;
            IOType = ioType;
            InpNb = 0;
        }
        /// <summary>
        /// Used when a device has several inputs and inpNb selects one of them.
        /// </summary>
        public PolonInput(string name, int nb, long parentId, int loopNb, int inpNb, PolonIOType ioType)
            : base(name, nb, parentId)
        {
            LoopNb = loopNb;
            IOType = ioType;
            InpNb = inpNb;
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // These input states come before the base states. Subclasses remove entries from
                // this combined list, so a state must appear here for their removal to have any
                // effect.
                var possibleStates = new List<State>()
                    {
                        State.bypass,
                        State.techAlarm,
                        State.damage, 
                        State.damageUnmask,
                        State.alarm
                    };
                possibleStates.AddRange(base.PossibleStates);
                return possibleStates;
            }
        }

        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Onset and clearing log types for damage, masked damage, technical alarm, block,
                // alarm and the radio channel. Subclasses delete entries from this list by value.
                var posLogTypes = new List<LogType>()
                    {
                        LogType.PolonDamage,
                        LogType.PolonDamageOff,
                        LogType.PolonDamageUnmask,
                        LogType.PolonDamageOffUnmask,
                        LogType.PolonTechAlarm,
                        LogType.PolonTechAlarmOff,
                        LogType.PolonBlock,
                        LogType.PolonUnblock,
                        LogType.PolonAlarm,
                        LogType.PolonAlarmOff,
                        LogType.LogInputDamageOn_RadioChannelOff,
                        LogType.LogInputDamageOff_RadioChannelOn
                    };
                posLogTypes.AddRange(base.PossibleLogTypes);
                return posLogTypes;
            }
        }
    }
}
