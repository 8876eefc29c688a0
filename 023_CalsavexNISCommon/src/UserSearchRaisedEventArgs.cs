/*
 * Event data that carries which kind of user search was raised, set once in the constructor.
 */
using Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users;
using System;

namespace Calsavex.NIS.Common
{
    public class UserSearchRaisedEventArgs : EventArgs
    {
       public UserSearchingType Type { get; set; }
        public UserSearchRaisedEventArgs(UserSearchingType type)
        {
            Type = type;
        }
    }
}
