/*
 * Models an ambient device as a SystemElem that also carries its own ambient name, ambient id and
 * ambient parent id. It declares which states and log types it can take, and decides equality with
 * another object from its system id, ambient id and ambient name.
 */
using NorroTor.Interfaces;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientDevice : SystemElem, IAmbientElem
    {
        public string NameAmbient { get; set; }
        public UInt32 ParentIdAmbient { get; set; }
        public UInt32 IdAmbient { get; set; }
        public AmbientDevice() : base() { }
        /// <summary>
        /// NameAmbient starts as the same string as the base name. The long parentId places the
        /// device in the system tree, while the two UInt32 values are kept separately for the
        /// ambient side.
        /// </summary>
        public AmbientDevice(string name, long parentId, UInt32 idAmbient, UInt32 parentIdAmbient) : base(name, parentId)
        {
            NameAmbient = name;
            IdAmbient = idAmbient;
            ParentIdAmbient = parentIdAmbient;
        }
        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // The device's own states come first, then whatever the base reports; the lists
                // are concatenated without removing duplicates.
                var res = new List<State>
                {
                    State.damage,
                    State.alarm
                };
                res.AddRange(base.PossibleStates);
                return res;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var res = new List<LogType>
                {
                    LogType.damage,
                    LogType.broken,
                    LogType.noConnectionWithAmbient,
                    LogType.noConnection,
                    LogType.deviceInjured
                };
                res.AddRange(base.PossibleLogTypes);

                return res;
            }
        }
        public override bool IsTheSame(AppObject objectToCompare)
        {
            // A null argument or any other type fails the is-check and returns false. For a match,
            // Id, IdAmbient and NameAmbient must all be equal, with names compared by == and so
            // case-sensitively.
            if (objectToCompare is AmbientDevice)
            {
                var a = objectToCompare as AmbientDevice;
                return (a.Id == this.Id &&
                        a.IdAmbient == this.IdAmbient &&
                        a.NameAmbient == this.NameAmbient);
            }
            return false;
        }
    }
}
