/*
 * Converts a user's permissions between the Calteto database records (UserDoor, UserFunction,
 * UserGroup, UserLocation, UserZone) and serializable CaltetoPermission objects, one class per
 * record kind. A record-based constructor copies the external ids and looks up the matching
 * application object in the shared AppObjects singleton to fill AppObjectId and AppObjectName. The
 * ToUser methods build the record back, using ExtPermID when it is set and otherwise taking the
 * external id from the application object found by AppObjectId. Period is a two-element array:
 * index 0 is the start date and index 1 the end date.
 */
using Calteto;
using Calteto.CaltetoDB;
using Calteto.CaltetoDB.AccessPermissions;
using Calteto.CaltetoDB.Membership;
using System;
using System.Drawing.Imaging;
using System.Linq;
using Logs;
using UserDoor = Calteto.CaltetoDB.AccessPermissions.UserDoor;
using UserGroup = Calteto.CaltetoDB.Membership.UserGroup;
using UserZone = Calteto.CaltetoDB.AccessPermissions.UserZone;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// A user's permission on a door or locker, with its timezone table and validity period.
    /// </summary>
    [Serializable]
    public class CaltetoPersonDoor : CaltetoPermission
    {
		public CaltetoPersonDoor()
		{
		}

        /// <summary>
        /// Created from a chosen door, so ExtPermID stays unset and ToUserDoor later reads the
        /// external door id from the AppObjects entry for AppObjectId.
        /// </summary>
        public CaltetoPersonDoor(CaltetoDoor sd, string extUserID)
        {
            AppObjectId = sd.Id;
            AppObjectName = sd.Name;
            ExtUserID = extUserID;
            Period = new DateTime[2];
        }

        /// <summary>
        /// Keeps the record's external door id in ExtPermID, so ToUserDoor can rebuild the record
        /// without a lookup.
        /// </summary>
        internal CaltetoPersonDoor(UserDoor ud)
        {
            ExtUserID = ud.ExtUserID;
            ExtPermID = ud.ExtDoorID;
            SetCaltetoDoor(ud.ExtDoorID);
            TimezoneTableID = ud.TimezoneTableID;
            UsePeriod = ud.UsePeriod;
            Period = new DateTime[] { ud.Period.StartDate, ud.Period.EndDate };
        }

        /// <summary>
        /// Scans every CaltetoDoor in AppObjects for the first one whose door or locker has this
        /// external id; if none matches, AppObjectId and AppObjectName are left unchanged.
        /// </summary>
        void SetCaltetoDoor(string extDoorId)
        {
            AppObject an = null;
            foreach (CaltetoDoor sd in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.LAppObjects.OfType<CaltetoDoor>())
            {
                // The else belongs to the inner if, so a door with a Door object either matches
                // and ends the search or is skipped; only doors without one reach the locker
                // check.
                if (sd.Door != null)
                    if (sd.Door.DBDoor.ExtDoorID != extDoorId)
                        continue;
                    else
                    {
                        an = sd;
                        break;
                    }

                CaltetoLocker sl = sd as CaltetoLocker;
                // Any CaltetoDoor whose Door is null is treated as a CaltetoLocker; the cast yields
                // null for other subtypes, and then Locker is read from a null reference.
                if (sl.Locker.ExtDoorID == extDoorId)
                {
                    an = sl;
                    break;
                }
            }

            if (an != null)
            {
                AppObjectId = an.Id;
                AppObjectName = an.Name;
            }
        }

        /// <summary>
        /// Both Period entries must exist, so a permission built by the parameterless constructor
        /// needs Period assigned before this is called.
        /// </summary>
        internal UserDoor ToUserDoor()
        {
            // The dates go to Period as text from DateTime.ToString, which follows the current
            // culture; a still-empty slot passes DateTime.MinValue.
            Period p = new Period();
            p.SetStartDate(Period[0].ToString());
            p.SetEndDate(Period[1].ToString());
            // A stored external id wins over the lookup, so an object read from the database never
            // needs AppObjects to hold the door.
            string extDoorId = ExtPermID;
            if (String.IsNullOrEmpty(extDoorId))
            {
                // GetAppObjectById must return a CaltetoDoor here. A door without Door is read as a
                // locker, the same way SetCaltetoDoor does.
                CaltetoDoor sd = (CaltetoDoor)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(AppObjectId);
                if (sd.Door != null)
                    extDoorId = sd.Door.DBDoor.ExtDoorID;
                else
                    extDoorId = ((CaltetoLocker)sd).Locker.ExtDoorID;
            }
            return new UserDoor()
            {
                ExtUserID = ExtUserID,
                ExtDoorID = extDoorId,
                TimezoneTableID = TimezoneTableID,
                UsePeriod = UsePeriod,
                Period = p
            };
        }
    }

    /// <summary>
    /// A user's right to a numbered function; the record carries no period or timezone, so Period
    /// is only an empty placeholder.
    /// </summary>
    [Serializable]
    public class CaltetoPersonFunction : CaltetoPermission
    {
		public CaltetoPersonFunction()
		{
		}

        public CaltetoPersonFunction(CaltetoFunction sf, string extUserID)
        {
            AppObjectId = sf.Id;
            AppObjectName = sf.Name;
            ExtUserID = extUserID;
            Period = new DateTime[2];
        }

        /// <summary>
        /// FunctionID is kept as text in ExtPermID, for example 7 becomes "7", and is parsed back
        /// in ToUserFunction.
        /// </summary>
        internal CaltetoPersonFunction(UserFunction uf)
        {
            ExtUserID = uf.ExtUserID;
            ExtPermID = uf.FunctionID.ToString();
            SetCaltetoFunction(uf.FunctionID);
            Period = new DateTime[2];
        }

        /// <summary>
        /// Takes the first CaltetoFunction whose FunctionID matches; with no match the id and name
        /// stay unset.
        /// </summary>
        void SetCaltetoFunction(int functionId)
        {
            CaltetoFunction sf = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.LAppObjects.OfType<CaltetoFunction>()
                .Where(x => x.Function.FunctionID == functionId)
                .FirstOrDefault();
            if (sf != null)
            {
                AppObjectId = sf.Id;
                AppObjectName = sf.Name;
            }
        }

        /// <summary>
        /// ExtPermID "7" gives FunctionID 7; text that is not an integer makes Int32.Parse throw
        /// FormatException.
        /// </summary>
        internal UserFunction ToUserFunction()
        {
            int funcitonID;
            // When ExtPermID is empty, AppObjectId must refer to a CaltetoFunction; any other type
            // makes the cast throw.
            if (String.IsNullOrEmpty(ExtPermID))
                funcitonID = ((CaltetoFunction)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(AppObjectId)).Function.FunctionID;
            else
                funcitonID = Int32.Parse(ExtPermID);
            return new UserFunction()
            {
                ExtUserID = ExtUserID,
                FunctionID = funcitonID
            };
        }
    }

    /// <summary>
    /// A user's membership in a group; unlike the other kinds it is never resolved through
    /// AppObjects.
    /// </summary>
    [Serializable]
    public class CaltetoPersonLevel : CaltetoPermission
    {
		public CaltetoPersonLevel()
		{
		}

        /// <summary>
        /// AppObjectId is not set, since the group is identified only by its external id in
        /// ExtPermID.
        /// </summary>
        public CaltetoPersonLevel(string extUserID, string extGroupID, string groupName)
        {
            ExtUserID = extUserID;
            ExtPermID = extGroupID;
            AppObjectName = groupName;
            Period = new DateTime[2];
        }

        /// <summary>
        /// The name is not filled in here, so AppObjectName stays unset for groups read from the
        /// database.
        /// </summary>
        internal CaltetoPersonLevel(UserGroup ug)
        {
            ExtUserID = ug.ExtUserID;
            ExtPermID = ug.ExtGroupID;
            UsePeriod = ug.UsePeriod;
            Period = new DateTime[] { ug.Period.StartDate, ug.Period.EndDate };
        }

        /// <summary>
        /// ExtPermID goes straight into ExtGroupID, with no lookup fallback, so it must already
        /// hold the group id.
        /// </summary>
        internal UserGroup ToUserGroup()
        {
            Period p = new Period();
            p.SetStartDate(Period[0].ToString());
            p.SetEndDate(Period[1].ToString());
            return new UserGroup()
            {
                ExtUserID = ExtUserID,
                ExtGroupID = ExtPermID,
                UsePeriod = UsePeriod,
                Period = p
            };
        }
    }

    /// <summary>
    /// A user's right to a numbered location, handled like CaltetoPersonFunction with LocationID in
    /// place of FunctionID.
    /// </summary>
    [Serializable]
    public class CaltetoPersonLocation : CaltetoPermission
    {
		public CaltetoPersonLocation()
		{
		}

        public CaltetoPersonLocation(CaltetoLocation sl, string extUserID)
        {
            AppObjectId = sl.Id;
            AppObjectName = sl.Name;
            ExtUserID = extUserID;
            Period = new DateTime[2];
        }

        /// <summary>
        /// The location number is stored as text in ExtPermID and parsed back by ToUserLocation.
        /// </summary>
        internal CaltetoPersonLocation(UserLocation ul)
        {
            ExtUserID = ul.ExtUserID;
            ExtPermID = ul.LocationID.ToString();
            SetCaltetoLocation(ul.LocationID);
            Period = new DateTime[2];
        }

        /// <summary>
        /// Takes the first CaltetoLocation whose LocationID matches; with no match AppObjectId and
        /// AppObjectName are left unchanged.
        /// </summary>
        void SetCaltetoLocation(int locationID)
        {
            CaltetoLocation sl = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.LAppObjects.OfType<CaltetoLocation>()
                .Where(x => x.Location.LocationID == locationID)
                .FirstOrDefault();
            if (sl != null)
            {
                AppObjectId = sl.Id;
                AppObjectName = sl.Name;
            }
        }

        /// <summary>
        /// A non-numeric ExtPermID makes Int32.Parse throw FormatException.
        /// </summary>
        internal UserLocation ToUserLocation()
        {
            int locationID;
            // When ExtPermID is empty, AppObjectId must refer to a CaltetoLocation.
            if (String.IsNullOrEmpty(ExtPermID))
                locationID = ((CaltetoLocation)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(AppObjectId)).Location.LocationID;
            else
                locationID = Int32.Parse(ExtPermID);
            return new UserLocation()
            {
                ExtUserID = ExtUserID,
                LocationID = locationID
            };
        }
    }

    /// <summary>
    /// A user's right to a zone, with the same timezone table and period fields as a door
    /// permission.
    /// </summary>
    [Serializable]
    public class CaltetoPersonZone : CaltetoPermission
    {
        public CaltetoPersonZone()
        {
        }

        public CaltetoPersonZone(CaltetoZone sz, string extUserId)
        {
            AppObjectId = sz.Id;
            AppObjectName = sz.Name;
            ExtUserID = extUserId;
            Period = new DateTime[2];
        }

        /// <summary>
        /// Keeps the external zone id in ExtPermID so ToUserZone does not need the lookup.
        /// </summary>
        internal CaltetoPersonZone(UserZone uz)
        {
            ExtUserID = uz.ExtUserID;
            ExtPermID = uz.ExtZoneID;
            SetCaltetoZone(uz.ExtZoneID);
            TimezoneTableID = uz.TimezoneTableID;
            UsePeriod = uz.UsePeriod;
            Period = new DateTime[] { uz.Period.StartDate, uz.Period.EndDate };
        }

        /// <summary>
        /// Matches on the zone's external id string and takes the first hit; with no match the id
        /// and name are left unchanged.
        /// </summary>
        void SetCaltetoZone(string extZoneId)
        {
            CaltetoZone sz = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.LAppObjects.OfType<CaltetoZone>()
                .Where(x => x.Zone.ExtZoneID == extZoneId)
                .FirstOrDefault();
            if (sz != null)
            {
                AppObjectId = sz.Id;
                AppObjectName = sz.Name;
            }
        }

        internal UserZone ToUserZone()
        {
            Period p = new Period();
            p.SetStartDate(Period[0].ToString());
            p.SetEndDate(Period[1].ToString());
            string extZoneID = ExtPermID;
            // Reached only when ExtPermID is empty, which happens for objects built from a
            // CaltetoZone; AppObjectId must then point at a CaltetoZone or the cast throws.
            if (String.IsNullOrEmpty(extZoneID))
                extZoneID = ((CaltetoZone)SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.GetAppObjectById(AppObjectId)).Zone.ExtZoneID;
            return new UserZone()
            {
                ExtUserID = ExtUserID,
                ExtZoneID = extZoneID,
                TimezoneTableID = TimezoneTableID,
                UsePeriod = UsePeriod,
                Period = p
            };
        }
    }
}
