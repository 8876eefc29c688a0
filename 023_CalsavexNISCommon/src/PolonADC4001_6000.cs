/*
 * Describes an ADC4001 element on a Polon 6000 line. It inherits all behaviour from
 * Polon6000SimpleLinearElement and only adds the AnalogOutputSwitchedOn log type to the inherited
 * ones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calsavex.NIS.Common;
using Utilities;
using Torlaren.Integrations.Polon.Common;
using Torlaren.Integrations.Polon.P6000;
using Res = Translation.dictionary;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class PolonADC4001_6000 : Polon6000SimpleLinearElement
    {
        public PolonADC4001_6000()
        {
        }

        /// <summary>
        /// The element is built from Modbus configuration or, with the constructor below, from an
        /// XML line element.
        /// </summary>
        public PolonADC4001_6000(long parentId, Torlaren.Integrations.Polon.Common.BasePolonParameters param, Config6000ElemModbus config6000ElemModbus)
            : base(parentId, param, config6000ElemModbus) { }

        /// <summary>
        /// When create element by original polon
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="param"></param>
        public PolonADC4001_6000(long parentId, XmlPolonLineElement param)
            : base(parentId, param) { }

        [XmlIgnore]
        public override IEnumerable<Logs.Enum.LogType> PossibleLogTypes
        {
            get
            {
                List<Logs.Enum.LogType> logTypes = new List<Logs.Enum.LogType>();
                logTypes.AddRange(base.PossibleLogTypes);
                // Appended after the base types, so if the base already lists it, it appears
                // twice.
                logTypes.Add(Logs.Enum.LogType.AnalogOutputSwitchedOn);
                return logTypes;
            }
        }
    }
}
