using System;
using System.Collections.Generic;
using Quasaren.Common.Enums;

namespace Quasaren.Common.Base.Accounts
{
    public delegate void UserEventHandler(object sender, User user);
    public delegate void LoginEventHandler(object sender, Login login);
    public delegate void GroupsOperationEventHandler(object sender, Group group);
    public delegate void ChengeUserOrGroup();
    public delegate void ChengeValuesUserOrGroup();

    /// <summary>
    /// Credentials of an account: its name and the MD5 text of its password (see Password).
    /// </summary>
    [Serializable]
    public class Login
    {
        public string Name { get; set; } = "";
        public string PasswordMD5 { get; set; } = "";

        public Login()
        {
        }

        public Login(string name, string passwordMD5)
        {
            Name = name;
            PasswordMD5 = passwordMD5;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// An operator account of the video system. Its rights come from its group.
    /// </summary>
    [Serializable]
    public class User : QuasarenObject
    {
        public int ID { get; set; }
        public override string Name { get; set; } = "";
        public string PasswordMD5 { get; set; } = "";
        public string Email { get; set; } = "";
        public Group OwnerGroup { get; set; }

        public Login Login
        {
            get { return new Login(Name, PasswordMD5); }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Group of operators. Admin groups may do everything; for User groups the flags and limits
    /// below apply.
    /// </summary>
    [Serializable]
    public class Group
    {
        public int QuasarenId { get; set; }
        public string Name { get; set; } = "";
        public GroupType GroupType { get; set; } = GroupType.User;

        /// <summary>
        /// Rank used when two operators want the same PTZ camera; the higher one wins.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// Whether the group sees POS text on the video.
        /// </summary>
        public bool Pos { get; set; }

        /// <summary>
        /// How far back, in minutes, the group may play recordings; a negative value means no
        /// limit.
        /// </summary>
        public int PlaybackMinutesLimit { get; set; } = -1;

        /// <summary>
        /// The privacy masks the group sees over the cameras.
        /// </summary>
        public Motion.MaskList MaskSaver { get; set; } = new Motion.MaskList();

        /// <summary>
        /// What a User group may do with each camera (see AccessPermision); an Admin group may do
        /// everything.
        /// </summary>
        public List<CameraAccess> CamerasAccess { get; set; } = new List<CameraAccess>();

        public bool AccessPermision(int cameraId, AccessPermissionType permission)
        {
            return GroupType == GroupType.Admin || CamerasAccess.Exists(a => a.CameraId == cameraId && a.Permission == permission);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    [Serializable]
    public class Groups : List<Group>
    {
    }

    /// <summary>
    /// QuasarenIds of the groups that may use a function (see FunctionAccessRights).
    /// </summary>
    [Serializable]
    public class AccessAccountList : List<int>
    {
    }

    public static class Permission
    {
        public static class UserPermisions
        {
            /// <summary>
            /// Playback limit of the group in minutes; admins and a missing group have none (-1).
            /// </summary>
            public static int PlaybackMinutesLimit(Group group)
            {
                if (group == null || group.GroupType == GroupType.Admin)
                    return -1;
                return group.PlaybackMinutesLimit;
            }

            /// <summary>
            /// A day may be played when the group's limit still reaches into it.
            /// </summary>
            public static bool IsDayAllowedInPlayback(Time.Day day, Group group)
            {
                int limit = PlaybackMinutesLimit(group);
                if (limit < 0 || day == null)
                    return true;
                return day.DayStamp.Date >= DateTime.Now.AddMinutes(-limit).Date;
            }
        }
    }
}
