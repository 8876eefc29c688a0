/*
 * Describes one key or card in a Hartmann system: its key number, medium id and system number,
 * plus a link to its database that is left out of XML and comparisons. The system number also
 * serves as the logical parent id, which points at a Hartmann object. The type adds key-specific
 * entries to the state and log-type lists it inherits.
 */
using Logs.Enum;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class HartmannKey : SystemElem, ILogicalChild
    {
        #region Properties

        /// <summary>
        /// Key number - Ključ br.
        /// </summary>
        public int HartmannKeyNb { get; set; }

        /// <summary>
        /// ID på tillkoppling för kortet - Medium ID
        /// </summary>
        public int MediumID { get; set; }

        /// <summary>
        /// Excluded from XML serialisation and from comparison, so a key read back from XML has no
        /// database reference until one is assigned.
        /// </summary>
        [XmlIgnore]
        [IgnorePropertyOnComparasion]
        public HartmannDataBase HartmannDB { get; set; }

        /// <summary>
        /// System number - sys.br.
        /// </summary>
        public int HartmannSystemNb { get; set; }

        #endregion Properties

        #region Constructors

        public HartmannKey()
        {
        }

        public HartmannKey(string name, long parentId, int hartmannKeyNb, int mediumID, HartmannDataBase dataBase)
            : base(name, parentId)
        {
            this.HartmannKeyNb = hartmannKeyNb;
            this.MediumID = mediumID;
            this.HartmannDB = dataBase;
            // Copies the database's KeyManagementNo as an int value, so dataBase must not be null
            // here, and later changes to the database's number are not picked up.
            this.HartmannSystemNb = HartmannDB.KeyManagementNo;
        }

        #endregion Constructors

        #region Overrides

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
            get
            {
                // Key-specific states come first, followed by whatever the base class reports.
                var ret = new List<State> { State.on, State.authenticated, State.notOn };
                ret.AddRange(base.PossibleStates);
                return ret;
            }
        }

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                List<LogType> list = new List<LogType> {
                    LogType.Hartmann_CardDeleted,
                    LogType.Hartmann_CardError,
                    LogType.Hartmann_CardAdded,
                };
                // Base log types are appended after the three card events.
                list.AddRange(base.PossibleLogTypes);
                return list;
            }
        }

        #endregion Overrides

        #region ILogicalChild Members

        public long LogicalParentID
        {
            // The setter narrows the long with an unchecked cast, so only values within int range
            // survive the round trip unchanged.
            get { return (long)this.HartmannSystemNb; }
            set { this.HartmannSystemNb = (int)value; }
        }

        public Type TypeofParent
        {
            get { return typeof(Hartmann); }
        }

        #endregion
    }
}
