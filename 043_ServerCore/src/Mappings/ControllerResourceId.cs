/*
 * Pairs a controller id with a resource id to form one composite key that sorts by controller
 * first and then by resource. Equality comes from the default struct comparison of both fields.
 */
using System;


namespace Server.Core.Mappings
{
    public struct ControllerResourceId : IComparable<ControllerResourceId>
    {
        private long _controllerId;
        private long _resourceId;

        public ControllerResourceId(long controllerId, long resourceId)
        {
            _controllerId = controllerId;
            _resourceId = resourceId;
        }

        public long ControllerId
        {
            get { return _controllerId; }
            set { _controllerId = value; }
        }

        public long ResourceId
        {
            get { return _resourceId; }
            set { _resourceId = value; }
        }

        /// <summary>
        /// Lexicographic order: (1, 9) sorts before (2, 0) because the controllers differ, while
        /// (2, 3) before (2, 7) is decided by the resource.
        /// </summary>
        public int CompareTo(ControllerResourceId other)
        {
            if (ControllerId != other.ControllerId)
            {
                return ControllerId.CompareTo(other.ControllerId);
            }
            if (ResourceId != other.ResourceId)
            {
                return ResourceId.CompareTo(other.ResourceId);
            }
            return 0;
        }
    }
}
