/*
 * Holds one access permission that ties an external user key and permission key to a timezone
 * table and an optional validity period. The XmlInclude attributes let XML serialization handle
 * the person door, level, zone, location and function subclasses through this base type. Equality
 * is by value and is used by Equals, the == and != operators and GetHashCode. It covers the two
 * external keys, the timezone table ID, UsePeriod and the first two period entries, while the
 * object ID, object name and timezone table name are ignored.
 */
using System;
using System.Xml.Serialization;
using Seldelor.Utilities.Bindable;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(CaltetoPersonDoor))]
    [System.Xml.Serialization.XmlInclude(typeof(CaltetoPersonLevel))]
    [System.Xml.Serialization.XmlInclude(typeof(CaltetoPersonZone))]
    [System.Xml.Serialization.XmlInclude(typeof(CaltetoPersonLocation))]
    [System.Xml.Serialization.XmlInclude(typeof(CaltetoPersonFunction))]
    public class CaltetoPermission : Seldelor.Utilities.Bindable.BindableBase, IEquatable<CaltetoPermission>
    {
        /// <summary>
        /// Backing field for TimezoneTableName, which is marked XmlIgnore and so is not serialized.
        /// </summary>
        private string _timezoneTableName;

        public CaltetoPermission()
        {

        }

        #region object stuff
        // Object Stuff.
        /// <summary>
        /// NIS object
        /// </summary>
        public long AppObjectId { get; set; }

        /// <summary>
        /// NIS object
        /// </summary>
        public string AppObjectName { get; set; }

        /// <summary>
        /// Calteto unique key linking Users, Permissions etc.
        /// </summary>
        public string ExtUserID { get; set; }

        /// <summary>
        /// Calteto unique key linking Access details to Person, Door etc.
        /// </summary>
        public string ExtPermID { get; set; }

        /// <summary>
        /// TimezoneTableID.
        /// </summary>
        public int TimezoneTableID { get; set; }

        /// <summary>
        /// TimezoneTableName.
        /// </summary>
        [XmlIgnore]
        public string TimezoneTableName
        {
            get { return _timezoneTableName; }
            // Goes through the base class SetProperty rather than a plain assignment, unlike the
            // auto-properties.
            set { SetProperty(ref _timezoneTableName, value); }
        }

        /// <summary>
        /// Specify whether a period callausing the permission to be only valid during a pre-defined peritod is defined .
        /// </summary>
        public bool UsePeriod { get; set; }

        /// <summary>
        /// Validity period.
        /// </summary>
        public DateTime[] Period { get; set; }
        #endregion

        /// <summary>
        /// PeriodToString.
        /// </summary>
        public string PeriodToString
        {
            get
            {
                string periodString = "";
                // When UsePeriod is set, Period must hold at least two entries, since indexes 0
                // and 1 are read without a check; otherwise the result is an empty string.
                if (UsePeriod)
                {
                    periodString = Period[0].ToString() + " - " + Period[1].ToString();
                }
                return periodString;
            }
        }

        /// <summary>
        /// Is the assigned Timezone a saved option? - DPS => 1
        /// </summary>
        public int IsFullOption
        {
            get
            {
                // An empty name still counts as set and gives 1; only null gives 0.
                return TimezoneTableName != null ? 1 : 0;
            }
        }

        public override int GetHashCode()
        {
            // Arrays with fewer than two entries hash to 0, matching PeriodsEqual, which treats
            // all such arrays as equal. ExtPermID is left out of the hash, so permissions
            // differing only by it may share a hash code.
            int periodHash = (this.Period != null && this.Period.Length > 1) ? this.Period[0].GetHashCode() ^ this.Period[1].GetHashCode() : 0;
            return (this.ExtUserID != null ? this.ExtUserID.GetHashCode() : 0) ^ this.TimezoneTableID.GetHashCode() ^ this.UsePeriod.GetHashCode() ^ periodHash;
        }

        public override bool Equals(object obj)
        {
            bool isEqual = false;
            // The is test already rejects null and other types.
            if (obj is CaltetoPermission && obj != null)
            {
               isEqual = Equals((CaltetoPermission)obj);
            }
            return isEqual;
        }

        public bool Equals(CaltetoPermission other)
        {
            bool isEqual = true;
            if (other == null ||
                this.ExtPermID != other.ExtPermID ||
                this.ExtUserID != other.ExtUserID ||
                this.TimezoneTableID != other.TimezoneTableID ||
                this.UsePeriod != other.UsePeriod ||
                !PeriodsEqual(this.Period, other.Period))
            {
                isEqual = false;
            }
            return isEqual;
        }

        private static bool PeriodsEqual(DateTime[] a, DateTime[] b)
        {
            // A period counts as set only when it is non-null with at least two entries, so null
            // and a one-element array compare equal.
            bool aSet = a != null && a.Length > 1;
            bool bSet = b != null && b.Length > 1;
            if (!aSet || !bSet)
            {
                return aSet == bSet;
            }
            // Only the first two entries are compared, so {d1, d2, d3} equals {d1, d2}.
            return a[0] == b[0] && a[1] == b[1];
        }

        public static bool operator ==(CaltetoPermission sPerm1, CaltetoPermission sPerm2)
        {
            // Covers the case where both are null.
            if (Object.ReferenceEquals(sPerm1, sPerm2))
            {
                return true;
            }

            // Casting to object avoids calling this operator again.
            if (((object)sPerm1 == null) || ((object)sPerm2 == null))
            {
                return false;
            }

            return sPerm1.Equals(sPerm2);
        }

        public static bool operator !=(CaltetoPermission sPerm1, CaltetoPermission sPerm2)
        {
            return !(sPerm1 == sPerm2);
        }
    }
}
