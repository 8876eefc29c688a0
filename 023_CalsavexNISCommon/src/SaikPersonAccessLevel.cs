/*
 * Access levels with explicit values from 0 to 20 that leave gaps. Casting an unlisted number such
 * as 4 gives an undefined level.
 */
namespace Calsavex.NIS.Common
{
    public enum SaikPersonAccessLevel
    {
        NoAccess = 0,
        AlarmAccess = 1,
        ReportAccess = 2,
        ReservationsAccess = 3,
        AccessGroupAdmin = 6,
        GroupAdmin = 7,
        RCPAdmin = 10,
        AccessAdmin = 13,
        AdminEmployees = 14,
        AdminFull = 20
    }
}
