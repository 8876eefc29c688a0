/*
 * Serializable record holding a user's ID, surname, first name and medium ID.
 */
using System;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class DatabaseUsers
    {
        public Int32 UserID { get; set; }

        public string SurName { get; set; }

        public string FirstName { get; set; }

        public Int32 MediumID { get; set; }
    }
}
