/*
 * Records operator actions, stamped with the current local time and carrying the user's id and
 * name and optionally the device acted on. Name appends the user name in parentheses, and
 * CanRefreshUsers flags login, logout and security-level events.
 */
using System;
using Calsavex.NIS.Common;
using System.ComponentModel.DataAnnotations.Schema;
using Logs.Enum;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class UserLog : Log
    {               
        public UserLog() {}

        public UserLog(LogType type, string description, long userId, string userName)
            : base(type, description, DateTime.Now)
        {
            UserId = userId;
            UserName = userName;
        }

        /// <summary>
        /// Leaves DevName unset; the device object is kept, but being NotMapped it is not stored by
        /// Entity Framework.
        /// </summary>
        public UserLog(LogType type, string description, long userId, string userName, AppObject device)
            : this(type,description,userId,userName)
        {           
            Device = device;
        }
        
        public long UserId { get; set; }

        [NotMapped]
        public AppObject Device { get; set; }

        public string UserName { get; set; }

        public string DevName { get; set; }

        public override Log Copy
        {
            get
            {
                return Cloner.CloneObject<UserLog>(this);
            }
        }

        /// <summary>
        /// E.g. a base Name of "Login" with UserName "admin" gives "Login(admin)"; a null UserName
        /// gives "Login()".
        /// </summary>
        public override string Name => base.Name + ("(" + UserName + ")");

        /// <summary>
        /// True only for the PLC login and logout, security level change and mobile login and
        /// logout types.
        /// </summary>
        public bool CanRefreshUsers
        {
            get {
                switch(LType) {
                    case LogType.PLC_User_Logged_In:
                    case LogType.PLC_User_Logout:
                    case LogType.Security_level_change:
                    case LogType.Login_from_mobile:
                    case LogType.Logout_from_mobile:
                        return true;

                    default:
                        return false;
                    
                }
            }
        }

        /// <summary>
        /// The event types logged as an operator's (a new array on each read).
        /// </summary>
        public static LogType[] PossibleLogTypesList =>
            new LogType[]
            {
                LogType.Login, LogType.Logout, LogType.LoginSystem, LogType.LogoutSystem, LogType.ExitProg,
                LogType.WorkplaceLocked, LogType.WorkplaceUnlocked, LogType.AlarmCommit, LogType.User,
            };
    }
}
