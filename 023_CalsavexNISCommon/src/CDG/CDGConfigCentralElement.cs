/*
 * Holds the parsed configuration of one central unit: its line elements, zones, inputs, outputs,
 * magnet output, criteria and central-wide settings. The constructor creates the settings object
 * and all five lists, so the creator's parsing steps can add to them without null checks. The data
 * is filled in from outside by CDGConfigurationCreator.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.CDG
{
    public class CDGConfigCentralElement : IRegisterData, IData
    {
        public int ModbusRegisterAddress { get; set; }
        /// <summary>
        /// The lists have private setters, so outside code can change their contents but cannot
        /// replace the lists.
        /// </summary>
        public List<CDGConfigCriterion> Criterions { get; private set; }
        public List<CDGConfigLineElement> Elements { get; private set; }
        /// <summary>
        /// Stays null until ConfigFromByteArray in the creator assigns it.
        /// </summary>
        public CDGConfigMagOutput MagOutput { get; set; }
        public List<CDGConfigZone> Zones { get; private set; }
        public List<CDGConfigInput> Inputs { get; private set; }
        public List<CDGConfigOutput> Outputs { get; private set; }
        public CDGConfigCentralSetings CentralSettings { get; set; }

        public CDGConfigCentralElement()
        {
            if (CentralSettings == null)
                CentralSettings = new CDGConfigCentralSetings();
            if (Criterions == null)
                Criterions = new List<CDGConfigCriterion>();
            if (Elements == null)
                Elements = new List<CDGConfigLineElement>();
            if (Zones == null)
                Zones = new List<CDGConfigZone>();
            if (Inputs == null)
                Inputs = new List<CDGConfigInput>();
            if (Outputs == null)
                Outputs = new List<CDGConfigOutput>();
            ModbusRegisterAddress = 0;
        }

        /// <summary>
        /// Ignores the bytes it is given and returns true; all parsing for this type happens in
        /// CDGConfigurationCreator.
        /// </summary>
        public bool FromArrayConfig(List<byte> data)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
