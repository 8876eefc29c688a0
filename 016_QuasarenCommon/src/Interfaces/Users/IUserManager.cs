/*
 * User and group management contract that can be initialised and saved, with events for user and
 * group creation, removal and changes. A login can be checked with a plain password or with an MD5
 * hash string. Users can be looked up by Login, id, name or email. GetUser has both int and string
 * overloads: the string one takes an email, while GetUserByName takes the user name.
 */
using Quasaren.Common.Base.Accounts;
using Quasaren.Common.Enums;
using System.Collections.Generic;

namespace Quasaren.Common.Interfaces.Users
{
    public interface ICurrentLogin
    {
        User User { get; set; }
    }
    public interface IUserManager : IInit, ISave
    {
        event UserEventHandler MoveUserToEmptyGroup;
        event GroupsOperationEventHandler NewGroupCreated;
        event LoginEventHandler NewUserCreated;
        event GroupsOperationEventHandler RemovedGroup;
        event LoginEventHandler RemovedUser;
        event ChengeUserOrGroup EventChangeUserOrGroup;
        void OnEventChangeUserOrGroup();
        event ChengeValuesUserOrGroup EventChangeValuesUserOrGroup;
        void OnEventChangeValuesUserOrGroup();

        ICurrentLogin CurrentLogin { get; set; }
        Base.Accounts.Group CurrentGroup{ get; }
        bool CheckUserLogin(string userName, string password);
        bool CheckUserLoginMD5(string userName, string passwordMD5);
        bool CheckLoginExists(string login);
        bool WriteConfiguration();
        Groups AllGroups { get; }
        void AddGroup(Base.Accounts.Group group);
        Base.Accounts.Group GetGroup(Base.Accounts.Login login);
        List<User> GetAllUsers();
        User CreateNewUser(string name, string password, Group group);
        User GetUser(Login login);
        User GetUserByName(string username);
        User GetUser(int id);
        User GetUser(string _email);
        ReturnCode RemoveGroup(Group group);
        ReturnCode RemoveUser(User user);
        void SaveAllInDB();
        void ReloadDB();
        List<string> GetEmails();
    }
}
