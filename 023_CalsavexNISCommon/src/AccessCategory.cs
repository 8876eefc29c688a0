/*
 * Holds a named access category with an Id and start and end dates. The copy constructor and
 * CopyFrom copy all four values, and Equals compares those same four, so a copy equals its source
 * until one side changes.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class AccessCategory : IEquatable<AccessCategory>
    {
        public AccessCategory()
        {
        }

        public AccessCategory(AccessCategory other)
        {
            this.CopyFrom(other);
        }

        public AccessCategory(string name, DateTime startDate, DateTime endDate)
        {
            Name = name;
            StartDate = startDate;
            EndDate = endDate;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Names use string equality, and dates compare by ticks only, so a Utc and a Local value
        /// with the same ticks count as equal.
        /// </summary>
        public bool Equals(AccessCategory other)
        {
            return Id == other.Id &&
                   Name == other.Name &&
                   StartDate == other.StartDate &&
                   EndDate == other.EndDate;
        }

        public void CopyFrom(AccessCategory other)
        {
            Id = other.Id;
            Name = other.Name;
            StartDate = other.StartDate;
            EndDate = other.EndDate;
        }
    }
}
