/*
 * Simulated analog input on a LAN controller, built on LANControllerAnalogInput.
 * LANControllerCentral lists these objects among its children, asks the simulator for their
 * readings and keeps the last written reading in ValueTmp. Log types extend the base set, and
 * identity is decided by runtime type and Id.
 */
using Calsavex.NIS.Common.Essential.MeasureData;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LANControllerAnalogInputSim : LANControllerAnalogInput, ISimulator, INotLicensed
    {
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAutomaticChangeState { get; set; }
        public List<StateValueDouble> ListStateValueDouble { get; set; }

        /// <summary>
        /// Holds the last temperature that LANControllerCentral.SetValues pushed to the kernel. It
        /// is kept out of XML and out of comparisons because it is runtime-only bookkeeping for
        /// skipping unchanged readings.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [IgnorePropertyOnComparasion]
        public double ValueTmp { get; set; }

        public LANControllerAnalogInputSim() : base() { }

        public LANControllerAnalogInputSim(double multiplier) : base(multiplier) {
            ListStateValueDouble = new List<StateValueDouble>();
        }


        public LANControllerAnalogInputSim(string name, int nb, long parentId) : base(name, nb, parentId) {
            ListStateValueDouble = new List<StateValueDouble>();
        }

        /// <summary>
        /// Used to call the base state set in the simulator, without any special behavior
        /// the derived objects are supposed to handle.
        /// </summary>
        public override bool SetStateInSim(State state, int val)
        {
            // Calls the parent SetState non-virtually, so a SetState override in a further-derived
            // class is bypassed.
            return base.SetState(state, val);


        }

        [System.Xml.Serialization.XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                // trouble and sabotage come before the inherited types; if the base list already
                // has either, it then appears twice.
                List<Logs.Enum.LogType> list = new List<Logs.Enum.LogType>() {
                       Logs.Enum.LogType.trouble, Logs.Enum.LogType.sabotage 

                    };

                list.AddRange(base.PossibleLogTypes);
                return list;

            }

        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Equal only for the exact same runtime type and Id, so a base
            // LANControllerAnalogInput with the same Id does not match.
            return objectToCompare.GetType() == this.GetType() && objectToCompare.Id == this.Id;
        }
    }
    
}
