/*
 * User search fields numbered 0 to 3.
 */
using System;

namespace Calsavex.NIS.Common.Essential.Visualization.VisualElements.Users
{
    public enum UserSearchingType : int
    {
        IP,
        Date,
        Name,
        Version
    }

}
