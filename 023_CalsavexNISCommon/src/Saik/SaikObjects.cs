/*
 * Serializable data records: employee groups, time zones, event types, and a container bundling
 * persons, time zones, groups, card settings and a server id. For groups and time zones, CompareTo
 * is a change test rather than an ordering: it returns 1 when a compared field differs and 0
 * otherwise. Their Changed property is left out of XML serialization.
 */
using Calsavex.NIS.Common.Entities;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Translation;

namespace Calsavex.NIS.Common.Saik
{
    [Serializable]
    public class SaikEmployeeGroup : IComparable<SaikEmployeeGroup>, IIdentifiable
    {
        [XmlIgnore]
        public SaikPersonModified Changed { get; set; }
        public SaikEmployeeGroup()
        {
        }
        public override string ToString()
        {
            // Without a name, falls back to the translated group text plus the id; for example,
            // GroupId 7 gives that text followed by " 7".
            if(string.IsNullOrEmpty(Name))
                return Texts.Group + " " + GroupId.ToString();
            return Name;
        }
        public string ExternallGroupId { get; set; }
        public string ExternallGroupParent { get; set; }
        public int GroupId { get; set; }
        public int ParentGroupId { get; set; }
        public string Name { get; set; }
        public int TableId { get; set; }

        /// <summary>
        /// Exposes GroupId, widened to long, as the Id.
        /// </summary>
        public long Id => GroupId;

        public SaikEmployeeGroup(string externallGroupId, string externallGroupParent, int groupId, int parentGroupId, string name, int tableId = 0)
        {
            this.ExternallGroupId = externallGroupId;
            this.ExternallGroupParent = externallGroupParent;
            this.GroupId = groupId;
            this.ParentGroupId = parentGroupId;
            this.Name = name;
            this.TableId = tableId;
        }

        /// <summary>
        /// Returns 1 when GroupId, Name, ParentGroupId or either external id differs, and 0 when
        /// they all agree or other is null. TableId and Changed are not compared.
        /// </summary>
        public int CompareTo(SaikEmployeeGroup other)
        {
            if (other != null && other != null)
            {
                if (other.GroupId != GroupId)
                    return 1;
                if (this.Name != other.Name ||
                    this.ParentGroupId != other.ParentGroupId ||
                    this.ExternallGroupId != other.ExternallGroupId ||
                    this.ExternallGroupParent != other.ExternallGroupParent)
                {
                    return 1;
                }
            }
            return 0;
        }
    }
    [Serializable]
    public class SaikTimeZone : IComparable<SaikTimeZone>
    {
        public SaikTimeZone()
        {
        }
        public SaikTimeZone(string name, int timezoneId, int timezoneType, string validFrom, string validUntil, string weekdays)
        {
            this.Name = name;
            this.TimezoneId = timezoneId;
            this.TimezoneType = timezoneType;
            this.ValidFrom = validFrom;
            this.ValidUntil = validUntil;
            this.Weekdays = weekdays;
        }

        public bool OnlyForKey
        {
            get
            {
                // True only for TimezoneType 11 or 13.
                if (this.TimezoneType == 11 || this.TimezoneType == 13)
                    return true;
                return false;
            }
        }

        public override string ToString()
        {
            // Without a name, falls back to the translated time zone text followed by the id.
            if (string.IsNullOrEmpty(Name))
                return Texts.Timezone + " " + TimezoneId.ToString();
            return Name;
        }
        [XmlIgnore]
        public SaikPersonModified Changed { get; set; }
        public string Name { get; set; }
        public int TimezoneId { get; set; }
        public int TimezoneType { get; set; }
        public string ValidFrom { get; set; }
        public string ValidUntil { get; set; }
        public string Weekdays { get; set; }

        /// <summary>
        /// Returns 1 when TimezoneId, Name, TimezoneType, ValidFrom, ValidUntil or Weekdays
        /// differs, and 0 otherwise, including for a null other; Changed is not compared.
        /// </summary>
        public int CompareTo(SaikTimeZone other)
        {
            if(other != null && other!= null)
            {
                if (other.TimezoneId != TimezoneId)
                    return 1;
                if (this.Name != other.Name ||
                    this.TimezoneType != other.TimezoneType ||
                    this.ValidFrom != other.ValidFrom ||
                    this.ValidUntil != other.ValidUntil ||
                    this.Weekdays != other.Weekdays)
                {
                    return 1;
                }
            }
            return 0;
        }
    }
    [Serializable]
    public class SaikEventType
    {
        public SaikEventType()
        {
        }
        public SaikEventType(int alarmtype, int applies, int eventtype, bool photo, string name)
        {
            this.AlarmType = alarmtype;
            this.AppliesTo = applies;
            this.EventType = eventtype;
            this.HasPhoto = photo;
            this.Name = name;
        }
        /// <summary>
        /// Unlike the overload that takes a name, this sets Name to an empty string, so it is not
        /// null after construction; HasPhoto defaults to false.
        /// </summary>
        public SaikEventType(int alarmtype, int applies, int eventtype, bool photo = false)
        {
            this.AlarmType = alarmtype;
            this.AppliesTo = applies;
            this.EventType = eventtype;
            this.HasPhoto = photo;
            this.Name = "";
        }

        public int AlarmType { get; set; }
        public int AppliesTo { get; set; }
        public int EventType { get; set; }
        public bool HasPhoto { get; set; }
        public string Name { get; set; }
    }
    [Serializable]
    public class SaikPersonnelInfo
    {
        /// <summary>
        /// Timezones starts as an empty list, while Persons, Groups and Types stay null until they
        /// are assigned.
        /// </summary>
        private List<SaikTimeZone> timezones = new List<SaikTimeZone>();

        public SaikPersonnelInfo()
        {
        }
        public List<SaikPerson> Persons { get; set; }
        public List<SaikTimeZone> Timezones
        {
            get { return timezones; }
            set { timezones = value; }
        }
        public List<SaikEmployeeGroup> Groups { get; set; }
        public List<CardSettings> Types { get; set; }
        public Int64 ServerId { get; set; }

    }
}
