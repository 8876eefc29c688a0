/*
 * Models access groups for XML storage. A group has an id, a name, a category and an ordered list
 * of permissions. A device permission holds rights, each made of a controller, reader, week
 * schedule and holiday schedule id. An area permission adds an access area id to those rights.
 * Copy constructors build these types from the shared interfaces, and equality checks walk every
 * level in order, so a group counts as unchanged only when every field and every right matches.
 */
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Server.Core.AccessGroups
{
    /// <summary>
    /// The XmlInclude lets the serializer write ValbeBexPermission items into lists declared as
    /// Permission.
    /// </summary>
    [XmlInclude(typeof(ValbeBexPermission))]
    public abstract class Permission : IAccessPermission, IEquatable<Permission>
    {
        /// <summary>
        /// Each subclass decides equality; group comparison calls this for each permission.
        /// </summary>
        public abstract bool Equals(Permission other);
    }

    public class ValbeBexAccessRightCore : IValbeBexAccessRight, IEquatable<ValbeBexAccessRightCore>
    {
        public ValbeBexAccessRightCore()
        {
        }

        public ValbeBexAccessRightCore(long controllerId, long readerId, long weekScheduleId, long holidayScheduleId)
        {
            ControllerId = controllerId;
            ReaderId = readerId;
            WeekScheduleId = weekScheduleId;
            HolidayScheduleId = holidayScheduleId;
        }

        /// <summary>
        /// Chains to the four-id constructor, so a copied right holds only these four values.
        /// </summary>
        public ValbeBexAccessRightCore(IValbeBexAccessRight right) : this(right.ControllerId, right.ReaderId, right.WeekScheduleId, right.HolidayScheduleId)
        {
        }

        [XmlAttribute("ControllerId")]
        public long ControllerId { get; set; }

        [XmlAttribute("ReaderId")]
        public long ReaderId { get; set; }

        [XmlAttribute("WeekScheduleId")]
        public long WeekScheduleId { get; set; }

        [XmlAttribute("HolidayScheduleId")]
        public long HolidayScheduleId { get; set; }

        public bool Equals(ValbeBexAccessRightCore other)
        {
            // Two rights are equal only when all four ids match.
            return ControllerId == other.ControllerId && ReaderId == other.ReaderId && WeekScheduleId == other.WeekScheduleId && HolidayScheduleId == other.HolidayScheduleId;
        }
    }

    /// <summary>
    /// The XmlInclude lets area permissions be stored where ValbeBexPermission or Permission is
    /// declared.
    /// </summary>
    [XmlInclude(typeof(ValbeBexAreaPermission))]
    public class ValbeBexPermission : Permission, IValbeBexAccessPermission
    {
        public ValbeBexPermission()
        {
            // Starting with an empty list lets the deserializer and the copy constructor add
            // rights without a null check.
            Rights = new List<ValbeBexAccessRightCore>();
        }

        /// <summary>
        /// Calling this() first creates Rights before the loop adds copies of each source right.
        /// </summary>
        public ValbeBexPermission(IValbeBexAccessPermission permission) : this()
        {
            foreach (var right in permission.AccessRights)
            {
                Rights.Add(new ValbeBexAccessRightCore(right));
            }
        }

        public List<ValbeBexAccessRightCore> Rights { get; set; }

        public IEnumerable<IValbeBexAccessRight> AccessRights => Rights;

        /// <summary>
        /// Order-sensitive: the same rights in a different order count as a change. Both sides
        /// must be of the same concrete type, so a device permission never equals an area
        /// permission.
        /// </summary>
        public override bool Equals(Permission other)
        {
            if (!(other is ValbeBexPermission permission) || permission.GetType() != GetType())
                return false;
            if (Rights.Count != permission.Rights.Count)
                return false;
            for (var i = 0; i < Rights.Count; i++)
            {
                if (!Rights[i].Equals(permission.Rights[i]))
                    return false;
            }

            return true;
        }
    }

    public class ValbeBexAreaPermission : ValbeBexPermission, IValbeBexAccessAreaPermission
    {
        public ValbeBexAreaPermission()
        {
        }

        public ValbeBexAreaPermission(IValbeBexAccessAreaPermission permission) : base((IValbeBexAccessPermission)permission)
        {
            AccessAreaId = ((IAccessAreaPermission)permission).AccessAreaId;
        }

        /// <summary>
        /// The XML attribute is named "AcessAreaId", so stored files use that spelling, and
        /// changing it would stop existing files from loading this value.
        /// </summary>
        [XmlAttribute("AcessAreaId")]
        public long AccessAreaId { get; set; }

        /// <summary>
        /// Requires an area permission and the same area id, then the base checks the exact type
        /// and the ordered rights.
        /// </summary>
        public override bool Equals(Permission other)
        {
            if (!(other is ValbeBexAreaPermission permission))
                return false;
            if (AccessAreaId != permission.AccessAreaId)
                return false;
            return base.Equals(permission);
        }
    }

    public class AccessGroupCore : IAccessGroup, IEquatable<AccessGroupCore>
    {
        public AccessGroupCore()
        {
            // Created empty, so a deserialized or copied group always has a list to add
            // permissions to.
            Permissions = new List<Permission>();
        }

        public AccessGroupCore(IAccessGroup group) : this()
        {
            Id = group.Id;
            Name = group.Name;
            // NoAccess wins when both flags are set; when neither is set, Category keeps its
            // default enum value.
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
                // Area permissions are tested before plain permissions; a permission matching
                // neither interface is skipped and not copied.
                if (permission is IValbeBexAccessAreaPermission areaPermission)
                {
                    Permissions.Add(new ValbeBexAreaPermission(areaPermission));
                }
                else if (permission is IValbeBexAccessPermission deviceGroupPermission)
                {
                    Permissions.Add(new ValbeBexPermission(deviceGroupPermission));
                }
            }
        }

        [XmlAttribute("Id")]
        public long Id { get; set; }

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("Category")]
        public AccessGroupCategory Category { get; set; }

        public List<Permission> Permissions { get; set; }

        /// <summary>
        /// Both flags come from Category, so a group can never report both at once.
        /// </summary>
        public bool IsNoAccess => Category == AccessGroupCategory.NoAccess;

        public bool IsFullAccess => Category == AccessGroupCategory.FullAccess;

        /// <summary>
        /// Exposes the same list through the interface type, with no copy.
        /// </summary>
        public IEnumerable<IAccessPermission> AccessPermissions => Permissions;

        /// <summary>
        /// Category is compared, so a change only in category is detected as a change.
        /// Permissions are compared in order.
        /// </summary>
        public bool Equals(AccessGroupCore other)
        {
            // Id and Name are also compared; a difference in count ends the check before any
            // permission is compared.
            if (Id != other.Id || Name != other.Name || Category != other.Category || Permissions.Count != other.Permissions.Count)
                return false;
            for (var i = 0; i < Permissions.Count; i++)
            {
                if (!Permissions[i].Equals(other.Permissions[i]))
                    return false;
            }

            return true;
        }
    }
}
