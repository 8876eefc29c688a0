/*
 * Numeric table identifiers in two ranges: 100 to 106 name link tables among employees, groups,
 * keys and timezones, and 200 to 202 name group tables.
 */
namespace IntegrationsCommunication.REST.Saik
{
    public class SaikTableClass
    {
        //table numbers
        public const int EmployeeKey = 100;
        public const int EmployeeGroupKey = 101;
        public const int EmployeeTimezone = 102;
        public const int EmployeeGroupTimezone = 103;
        public const int EmployeeKeyGroup = 104;
        public const int EmployeeGroupKeyGroup = 105;
        public const int KeyKeyGroup = 106;
        public const int CofferGroupTable = 200;
        public const int EmployeeGroupTable = 201;
        public const int KeyGroupTable = 202;
    }
}
