/*
 * Describes a reader on a DCM module, addressed by reader number plus module number. It is also
 * exposed as a logical child whose parent type is GalaxyDCMModule.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyDCMReader : SystemElem, ILogicalChild, IGalaxyElement
    {
        public GalaxyDCMReader()
        { }

        public GalaxyDCMReader(string name, Int64 parentId, int readerNb, int dcmModuleNb, int partitionNb) : base(name, parentId)
        {
            ReaderNb = readerNb;
            PartitionNb = partitionNb;
            DcmModuleNb = dcmModuleNb;
        }

        public int ReaderNb { get; set; }
        public int PartitionNb { get; set; }
        public int DcmModuleNb { get; set; }


        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var log = new List<LogType>()
                {
                    LogType.DCMReaderAccessed,
                    LogType.DCMReaderRefused
                };
                log.AddRange(base.PossibleLogTypes);
                return log;
            }
        }

        /// <summary>
        /// The logical parent id is the module number held in DcmModuleNb, not an object Id; the
        /// setter narrows the long to int.
        /// </summary>
        public long LogicalParentID
        {
            get { return DcmModuleNb; }
            set { DcmModuleNb = (int)value; }
        }

        /// <summary>
        /// Always reports GalaxyDCMModule as the parent type, which pairs with LogicalParentID
        /// being a module number.
        /// </summary>
        public Type TypeofParent
        {
            get { return typeof(GalaxyDCMModule); }
        }

        public long GetParentId()
        {
            return ParentId;
        }
    }
}
