/*
 * Holds a person linked to a Hartmann device. The full constructor takes a fresh id from Kernel
 * and joins surname then first name into Name. It also keeps the device id, the database user id
 * and a list of permitted objects. ToString shows Name, and CompareTo works as a match test.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class HartmannPersonel : Person, IComparable
    {
        #region Properties

        public long deviceId { get; set; }

        public int databaseID { get; set; }

        public List<AppObject> devicesPermissions { get; set; }

        public string code { get; set; }

        #endregion

        #region Constructors

        public HartmannPersonel(string surname, string firstName, long deviceId, int databaseUserID, List<AppObject> permissionsList)
        {
            this.Id = Kernel.GetNewId();
            // Surname comes first, with one space before the first name.
            Name = surname + " " + firstName;
            this.deviceId = deviceId;
            this.databaseID = databaseUserID;
            this.devicesPermissions = permissionsList;
        }

        public HartmannPersonel()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns 0 only when obj is a HartmannPersonel with equal databaseID, Name and deviceId;
        /// any other object, null included, yields 1, never -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is HartmannPersonel)
            {
                HartmannPersonel personel = obj as HartmannPersonel;
                if ((this.databaseID == personel.databaseID) && (this.Name == personel.Name) && (this.deviceId == personel.deviceId))
                {
                    return 0;
                }
            }
            return 1;
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
