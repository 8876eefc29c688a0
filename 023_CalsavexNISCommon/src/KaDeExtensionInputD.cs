/*
 * Defines a KaDe extension input detector that adds two log types to those of KaDeDetectorBase.
 */
using System;
using Calsavex.NIS.Common.Entities;
using Logs.Enum;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class KaDeExtensionInputD : KaDeDetectorBase
    {
        

        public KaDeExtensionInputD()
        {

        }
            /// <summary>
            /// All arguments go to the base constructor, and ContId is then assigned contId again
            /// directly.
            /// </summary>
            public KaDeExtensionInputD(string name, long parentID, long contId, int detectorNb,long weekdSchID)
            : base(name,parentID,contId,detectorNb, weekdSchID)
        {
            this.ContId = contId;
        }

            /// <summary>
            /// The input's own log types come first, followed by the base types. XmlIgnore keeps
            /// the list out of XML output.
            /// </summary>
            [XmlIgnore]
            public override IEnumerable<LogType> PossibleLogTypes
            {
                get
                {
                    List<LogType> logTypes = new List<LogType> 
                    { 
                        LogType.Activated,
                        LogType.DetectorDisabledByCalendar
                    };
                    logTypes.AddRange(base.PossibleLogTypes);
                    return logTypes;
                }
            }


    }
}
