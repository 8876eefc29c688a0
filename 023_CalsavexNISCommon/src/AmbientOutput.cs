/*
 * Represents a numbered output of an ambient server, carrying the server's own name and ids beside
 * the application ones, with no limit on its number and the Off and On log types ahead of the base
 * ones.
 */
using NorroTor.Interfaces;
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AmbientOutput : Output, IAmbientElem
    {
        #region IAmbientElem Members

        /// <summary>
        /// These three values come from the norrotor, separate from the application Id and
        /// ParentId.
        /// </summary>
        public string NameAmbient { get; set; }
        public uint ParentIdAmbient { get; set; }
        public uint IdAmbient { get; set; }

        #endregion IAmbientElem Members

        #region Constructors

        public AmbientOutput()
        {
        }

        public AmbientOutput(string name, int nb, long parentId, uint idAmbient, uint parentIdAmbient)
            : base(name, nb, parentId)
        {
            NameAmbient = name;
            IdAmbient = idAmbient;
            ParentIdAmbient = parentIdAmbient;
        }

        #endregion Constructors

        #region Methods

        public override int MaxNb => int.MaxValue;

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                // Off and On are listed before the base log types, and a new list is built on each
                // read.
                List<LogType> logTypes = new List<LogType>
                {
                    LogType.Off,
                    LogType.On
                };
                logTypes.AddRange(base.PossibleLogTypes);

                return logTypes;
            }
        }

        /// <summary>
        /// Always false, so an AmbientOutput never matches any object, itself included.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            return false;
        }

        #endregion Methods
    }
}
