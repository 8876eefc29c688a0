/*
 * Describes a Galaxy DCM module, identified by its module number within a parent panel and tied to
 * a partition, together with the log types it can raise.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class GalaxyDCMModule : SystemElem, IGalaxyElement
    {
        public GalaxyDCMModule()
        { }

        public GalaxyDCMModule(string name, Int64 parentId, int moduleNb, int partitionNb) : base(name, parentId)
        {
           
            PartitionNb = partitionNb;
            ModuleNb = moduleNb;
        }

        public int ModuleNb { get; set; }
        public int PartitionNb { get; set; }

        /// <summary>
        /// Builds a new list on each read: the online and offline types first, then those of
        /// SystemElem.
        /// </summary>
        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
            get
            {
                var log = new List<LogType>()
                {
                    LogType.DcmModuleOnline,
                    LogType.DcmModuleOffline
                };
                log.AddRange(base.PossibleLogTypes);
                return log;
            }
        }
        public long GetParentId()
        {
            return ParentId;
        }
    }
}
