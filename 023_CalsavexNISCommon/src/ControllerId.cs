/*
 * Wraps a long controller Id; equality and the hash code both depend only on Id.
 */
using System;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class ControllerId : AncestorId
    {
        public ControllerId() { }
        public ControllerId(long id) { Id = id; }
        public long Id { get; set; }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// The as cast makes null, or any object that is not a ControllerId, unequal, including a
        /// DoorId with the same Id.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var controllerId = obj as ControllerId;

            return controllerId != null && controllerId.Id == Id;
        }
    }
}
