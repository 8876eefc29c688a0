/*
 * Represents an alarm system that sits under an AssaServer and holds AssaAlarmArea children.
 * SystemId alone identifies it, and disconnecting it disconnects each area before clearing its own
 * connected state.
 */
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class AssaAlarmSystem : SystemElem, IHasChildrenToChangeParentId
    {
        [System.NonSerialized]
        private IEnumerable<AssaAlarmArea> _areas;

        #region Конструкторы
        public AssaAlarmSystem()
        {
            _areas = Enumerable.Empty<AssaAlarmArea>();
        }
        #endregion
        #region Properties
        public long SystemId { get; set; }

        internal IEnumerable<AssaAlarmArea> Areas => _areas;
        #endregion
  
        /// <summary>
        /// Only the base copy runs here, so SystemId keeps its current value.
        /// </summary>
        public override void CopyPropertiesFromAnother(AppObject anotherAppObject, bool actualiseNames = true)
        {
            base.CopyPropertiesFromAnother(anotherAppObject, actualiseNames);
        }

        public override bool IsTheSame(AppObject other)
        {
            if (!(other is AssaAlarmSystem))
                return false;
            
            var bellarelPlane = (AssaAlarmSystem) other;
            return SystemId == bellarelPlane.SystemId;
        }

        /// <summary>
        /// Copies Name and ParentId only; SystemId is left unchanged.
        /// </summary>
        internal override void CopyPropFromObject(AppObject device)
        {
            if (!(device is AssaAlarmSystem bellarelAlarmSystem))
                return;

            Name = bellarelAlarmSystem.Name;
            ParentId = bellarelAlarmSystem.ParentId;
        }

        internal void Disconnect()
        {
            // The null fallback matters because the field is NonSerialized: binary deserialization
            // skips the constructor and leaves the field null.
            foreach (AssaAlarmArea n in Areas ?? Enumerable.Empty<AssaAlarmArea>())
                n.Disconnect();

            SingletonBase<Kernel, Kernel.KernelFactory>.Instance.SetState(this, State.connected, false);
        }
    }
}
