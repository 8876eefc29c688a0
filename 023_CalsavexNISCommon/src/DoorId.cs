/*
 * Wraps a long door Id whose equality and hash code rest on Id alone, so equal DoorIds hash alike.
 */
using System;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class DoorId : AncestorId
    {
        public DoorId() { }
        public DoorId(long id) { Id = id; }
        public long Id { get; set; }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// A ControllerId with the same number is never equal, because the as cast yields null.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var doorId = obj as DoorId;
            return doorId != null && doorId.Id == Id;
        }        
    }
}
