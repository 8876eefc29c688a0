/*
 * Names four LogsType values. Any other, such as LogsType.Temp used by the communication code,
 * prints a console note and yields an empty string.
 */
using System;

namespace Utilities.Enums
{
    public static class ToolsLogsType_EnumToString
    {
        public static string EnumToString(this LogsType logType)
        {
            switch (logType)
            {
                case LogsType.NotDefinite:
                    return "NotDefinite";
                case LogsType.Information:
                    return "Information";
                case LogsType.Warning:
                    return "Warning";
                case LogsType.Error:
                    return "Error";
                default:
                    Console.WriteLine("Default case");
                    return "";
            }
        }
    }
}
