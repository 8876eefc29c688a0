/*
 * Models a detector identified by DetectorNb. Its parents are either its server or the partitions
 * it is assigned to. It adds errorRS to the base log types and alarm and armed to the base states.
 * It matches another element only by type and DetectorNb, and carries its Partitions list across
 * CopyPropertiesFromAnother.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
  [System.Serializable]
    public class DetectorMulti : SystemElem
    {
    
        #region NoXmlIgnore
        public int DetectorNb { get; set; }
        /// <summary>
        /// Null unless set or copied; GetParents treats null as no partitions.
        /// </summary>
        public List<int> Partitions { get; set; }

        public DetectorMulti() { }

        public DetectorMulti(string name, long parentId, int detectorNb)
            : base(name, parentId)
        {
            DetectorNb = detectorNb;
        }

        #endregion //NoXmlIgnore

        [XmlIgnore]
        public override IEnumerable<LogType> PossibleLogTypes
        {
          get
          {
            // A new list is built on each get, with errorRS ahead of the base types.
            var types = new List<LogType> {LogType.errorRS};
            types.AddRange(base.PossibleLogTypes);
            return types;
          }
        }

        [XmlIgnore]
        public override IEnumerable<State> PossibleStates
        {
          get
          {
            var states = new List<State> {State.alarm, State.armed};
            states.AddRange(base.PossibleStates);
            return states;
          }
        }

        public override bool IsTheSame(AppObject objectToCompare)
        {
            // Only DetectorNb is compared, so two detectors with the same number under different
            // parents count as the same.
            return objectToCompare is DetectorMulti && ((objectToCompare as DetectorMulti).DetectorNb == this.DetectorNb);
        }

        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
            if (anotherAppObject is DetectorMulti)
            {
                // The list reference is shared with the other object, not copied.
                Partitions = (anotherAppObject as DetectorMulti).Partitions;
            }
        }

        public override IEnumerable<AppObject> GetParents(IEnumerable<AppObject> elements)
        {
          // The element whose Id equals ParentId is taken as the server.
          var server = elements.Where(e => e.Id == ParentId).FirstOrDefault();
          if (server == null)
          {
            // If the parent is not among the given elements, the shared empty set is returned,
            // even when partitions are listed.
            return AppObject.s_emptyParents;
          }
          else if (Partitions == null || Partitions.Count == 0)
          {
            return new AppObject[] { server };
          }
          else
          {
            // Example: Partitions {1, 3} returns the Partition elements under the same parent
            // numbered 1 and 3. The server is excluded, and if no number matches, the result is an
            // empty list.
            return elements.Where(e => (e is Partition) && ((e as Partition).ParentId == ParentId) && Partitions.Contains((e as Partition).PartitionNb)).ToList();
          }
        }
   }
}
