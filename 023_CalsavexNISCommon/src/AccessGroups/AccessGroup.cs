/*
 * Data types for an access group and its permissions, each with a copy constructor that rebuilds
 * the object from its interface. AccessGroup copies the id and name, turns the source's two access
 * flags into a single Category, and copies each permission according to its concrete kind. A
 * permission copies each of its access rights into a new right object. An area permission first
 * runs the base copy of the rights and then adds its area id.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.AccessGroups
{
    [Serializable]
    public class ValbeBexAccessRight : IValbeBexAccessRight
    {
        public ValbeBexAccessRight(long controllerId, long readerId, long weekScheduleId, long holidayScheduleId)
        {
            ControllerId = controllerId;
            ReaderId = readerId;
            WeekScheduleId = weekScheduleId;
            HolidayScheduleId = holidayScheduleId;
        }

        /// <summary>
        /// Delegates to the four-argument constructor, so the copy takes all four id values from
        /// the source right.
        /// </summary>
        public ValbeBexAccessRight(IValbeBexAccessRight right) : this(right.ControllerId, right.ReaderId, right.WeekScheduleId, right.HolidayScheduleId)
        {
        }

        public long ControllerId { get; set; }

        public long ReaderId { get; set; }

        public long WeekScheduleId { get; set; }

        public long HolidayScheduleId { get; set; }
    }

    [Serializable]
    public class ValbeBexAccessAreaPermission : ValbeBexAccessPermission, IValbeBexAccessAreaPermission
    {
        public ValbeBexAccessAreaPermission()
        {
        }

        /// <summary>
        /// base(permission) copies the rights before AccessAreaId is set.
        /// </summary>
        public ValbeBexAccessAreaPermission(IValbeBexAccessAreaPermission permission) : base(permission)
        {
            AccessAreaId = permission.AccessAreaId;
        }

        public long AccessAreaId { get; set; }
    }

    [Serializable]
    public class ValbeBexAccessPermission : IValbeBexAccessPermission
    {
        public ValbeBexAccessPermission()
        {
            Rights = new List<ValbeBexAccessRight>();
        }

        /// <summary>
        /// this() runs first so that Rights is an empty list before any right is added. Each source
        /// right becomes a new ValbeBexAccessRight, so the copy holds no right objects from the
        /// source.
        /// </summary>
        public ValbeBexAccessPermission(IValbeBexAccessPermission permission) : this()
        {
            foreach (var right in permission.AccessRights)
            {
                Rights.Add(new ValbeBexAccessRight(right));
            }
        }

        public List<ValbeBexAccessRight> Rights { get; set; }

        /// <summary>
        /// Returns the Rights list itself, not a copy, so changes to Rights show here.
        /// </summary>
        public IEnumerable<IValbeBexAccessRight> AccessRights => Rights;
    }

    [Serializable]
    public class AccessGroup : IAccessGroup
    {
        public AccessGroup()
        {
            // A new group starts with an empty permission list and Category at its default value.
            Permissions = new List<IAccessPermission>();
        }

        public AccessGroup(IAccessGroup group) : this()
        {
            Id = group.Id;
            Name = group.Name;
            // NoAccess is tested first, so a source that reports both flags becomes NoAccess. A
            // source with neither flag leaves Category at its default value.
            if (group.IsNoAccess)
            {
                Category = AccessGroupCategory.NoAccess;
            }
            else if (group.IsFullAccess)
            {
                Category = AccessGroupCategory.FullAccess;
            }
            foreach (var permission in group.AccessPermissions)
            {
                // Area permissions must be tested first, because they also implement
                // IValbeBexAccessPermission. Permissions of any other type are skipped.
                if (permission is IValbeBexAccessAreaPermission)
                {
                    Permissions.Add(new ValbeBexAccessAreaPermission((IValbeBexAccessAreaPermission)permission));
                }
                else if (permission is IValbeBexAccessPermission)
                {
                    Permissions.Add(new ValbeBexAccessPermission((IValbeBexAccessPermission)permission));
                }
            }
        }

        public long Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Both flags are derived from Category alone, so at most one of them can be true.
        /// </summary>
        public bool IsNoAccess => Category == AccessGroupCategory.NoAccess;

        public bool IsFullAccess => Category == AccessGroupCategory.FullAccess;

        public AccessGroupCategory Category { get; set; }

        public List<IAccessPermission> Permissions { get; set; }

        public IEnumerable<IAccessPermission> AccessPermissions => Permissions;
    }
}
