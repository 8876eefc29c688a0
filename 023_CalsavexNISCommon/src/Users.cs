/*
 * Holds the user list as an XML-loaded configuration and is marked obsolete. LUsers and Items
 * share one field, so the serialized LUsers and the base class's Items always refer to the same
 * list. UseTypes returns true to the base class, and Save only forwards to the base.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
    /// <summary>
     /// This class describe all user of system and access ti system
     /// </summary>
    [System.Serializable]
    [System.Obsolete("Use DorsaTor.Essential.Users instead")]
    public class Users:ItemsConfigurationFromXML<Users, User>
    {
        private List<User> _userList;
        public Users()
        {
        }
        public List<User> LUsers
        {
            get { return _userList; }
            set { _userList = value; }
        }

        [XmlIgnore]
        public override List<User> Items
        {
            get { return _userList; }
            set { _userList = value; }
        }

        protected override bool UseTypes
        {
            get
            {
                return true;
            }
        }

        public override bool Save(List<User> lUsers)
        {
            return base.Save(lUsers);
        }
    }
}
