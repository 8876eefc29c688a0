/*
 * Represents a virtual output on an ambient server as a numbered Output with its own ambient name
 * and id. It has an unlimited number range and two extra log types.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using NorroTor.Interfaces;

using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientVirtualOutput : Output, IAmbientElem
    {
        public string NameAmbient { get; set; }
        public UInt32 ParentIdAmbient { get; set; }
        public UInt32 IdAmbient { get; set; }
        
        public AmbientVirtualOutput() : base() { }
        /// <summary>
        /// ParentIdAmbient receives the same value as IdAmbient. Unlike the virtual input
        /// constructor, this one sets no connected state.
        /// </summary>
        public AmbientVirtualOutput(string name, long parentId, int nb, UInt32 idAmbient) : base(name, nb, parentId)
        {
            this.NameAmbient = name;
            this.IdAmbient = idAmbient;
            this.ParentIdAmbient = idAmbient;
        }
        public override int MaxNb
        {
            get
            {
                return int.MaxValue;
            }
        }
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<LogType>
                {
                    LogType.virtualOutputCloses,
                    LogType.virtualOutputTimeOut
                };
                res.AddRange(base.PossibleLogTypes);
                
                return res;
            }
        }
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Returns false for every argument, so no instance is ever reported as the same
            // object, not even itself.
            return false;
        }
    }
}
