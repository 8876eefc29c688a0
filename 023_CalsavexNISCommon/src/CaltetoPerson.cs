using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Calteto.CaltetoDB.Users;
using UserDoor = Calteto.CaltetoDB.AccessPermissions.UserDoor;
using UserZone = Calteto.CaltetoDB.AccessPermissions.UserZone;
using UserLocation = Calteto.CaltetoDB.AccessPermissions.UserLocation;
using UserFunction = Calteto.CaltetoDB.AccessPermissions.UserFunction;
using UserGroup = Calteto.CaltetoDB.Membership.UserGroup;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A user of one lock server (CaltetoId) as the server's person list keeps it: the user record
    /// of the lock database (CaltetoUser) and its permissions as editable lists. ToCaltetoDBUser
    /// writes the lists and the edited fields back into that record.
    /// </summary>
    [Serializable]
    public class CaltetoPerson : Person, IComparable
    {
        public CaltetoPerson()
        {
            CaltetoDBAccPermListUserDoor = new List<CaltetoPersonDoor>();
            CaltetoDBAccPermListUserZone = new List<CaltetoPersonZone>();
            CaltetoDBMembershipListUserGroup = new List<CaltetoPersonLevel>();
            CaltetoDBAccPermListUserLocation = new List<CaltetoPersonLocation>();
            CaltetoDBAccPermListUserFunction = new List<CaltetoPersonFunction>();
        }

        /// <summary>
        /// A person new to the list gets a fresh id.
        /// </summary>
        public CaltetoPerson(CaltetoDBUser user) : this()
        {
            Id = Kernel.GetNewId();
            SetPerson(user);
        }

        public long CaltetoId { get; set; }

        public string ExtUserID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public DateTime UserActivation { get; set; }

        public DateTime UserExpiration { get; set; }

        public int MobileAppType { get; set; }

        public CaltetoDBUser CaltetoUser { get; set; }

        [XmlIgnore]
        public PersonModified Changed { get; set; }

        public List<CaltetoPersonDoor> CaltetoDBAccPermListUserDoor { get; set; }

        public List<CaltetoPersonZone> CaltetoDBAccPermListUserZone { get; set; }

        public List<CaltetoPersonLevel> CaltetoDBMembershipListUserGroup { get; set; }

        public List<CaltetoPersonLocation> CaltetoDBAccPermListUserLocation { get; set; }

        public List<CaltetoPersonFunction> CaltetoDBAccPermListUserFunction { get; set; }

        /// <summary>
        /// Takes the user record of the lock database, its fields and its permissions.
        /// </summary>
        public void SetPerson(CaltetoDBUser user)
        {
            CaltetoUser = user;
            ExtUserID = user.ExtUserID;
            FirstName = user.FirstName;
            LastName = user.LastName;
            Name = string.Join(" ", new[] { user.FirstName, user.LastName }.Where(n => !string.IsNullOrEmpty(n)));
            UserActivation = user.UserActivation;
            UserExpiration = user.UserExpiration;
            MobileAppType = user.MobileAppType;
            CaltetoDBAccPermListUserDoor = (user.CaltetoDBAccPermListUserDoor ?? new List<UserDoor>()).Select(p => new CaltetoPersonDoor(p)).ToList();
            CaltetoDBAccPermListUserZone = (user.CaltetoDBAccPermListUserZone ?? new List<UserZone>()).Select(p => new CaltetoPersonZone(p)).ToList();
            CaltetoDBMembershipListUserGroup = (user.CaltetoDBMembershipListUserGroup ?? new List<UserGroup>()).Select(p => new CaltetoPersonLevel(p)).ToList();
            CaltetoDBAccPermListUserLocation = (user.CaltetoDBAccPermListUserLocation ?? new List<UserLocation>()).Select(p => new CaltetoPersonLocation(p)).ToList();
            CaltetoDBAccPermListUserFunction = (user.CaltetoDBAccPermListUserFunction ?? new List<UserFunction>()).Select(p => new CaltetoPersonFunction(p)).ToList();
        }

        /// <summary>
        /// The user record with this person's fields and permissions written into it; a person
        /// made on a client starts from an empty record.
        /// </summary>
        public CaltetoDBUser ToCaltetoDBUser()
        {
            var user = CaltetoUser ?? new CaltetoDBUser();
            user.ExtUserID = ExtUserID;
            user.FirstName = FirstName;
            user.LastName = LastName;
            user.UserActivation = UserActivation;
            user.UserExpiration = UserExpiration;
            user.MobileAppType = MobileAppType;
            user.CaltetoDBAccPermListUserDoor = CaltetoDBAccPermListUserDoor.Select(p => p.ToUserDoor()).ToList();
            user.CaltetoDBAccPermListUserZone = CaltetoDBAccPermListUserZone.Select(p => p.ToUserZone()).ToList();
            user.CaltetoDBMembershipListUserGroup = CaltetoDBMembershipListUserGroup.Select(p => p.ToUserGroup()).ToList();
            user.CaltetoDBAccPermListUserLocation = CaltetoDBAccPermListUserLocation.Select(p => p.ToUserLocation()).ToList();
            user.CaltetoDBAccPermListUserFunction = CaltetoDBAccPermListUserFunction.Select(p => p.ToUserFunction()).ToList();
            return user;
        }

        /// <summary>
        /// 1 when the other person differs in its fields or permissions, else 0 (also for null or
        /// another type): it tells a change, not an order.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as CaltetoPerson;
            if (other == null)
                return 0;
            bool same = FirstName == other.FirstName && LastName == other.LastName
                && UserActivation == other.UserActivation && UserExpiration == other.UserExpiration
                && MobileAppType == other.MobileAppType
                && CaltetoDBAccPermListUserDoor.SequenceEqual(other.CaltetoDBAccPermListUserDoor)
                && CaltetoDBAccPermListUserZone.SequenceEqual(other.CaltetoDBAccPermListUserZone)
                && CaltetoDBMembershipListUserGroup.SequenceEqual(other.CaltetoDBMembershipListUserGroup)
                && CaltetoDBAccPermListUserLocation.SequenceEqual(other.CaltetoDBAccPermListUserLocation)
                && CaltetoDBAccPermListUserFunction.SequenceEqual(other.CaltetoDBAccPermListUserFunction);
            return same ? 0 : 1;
        }
    }
}
