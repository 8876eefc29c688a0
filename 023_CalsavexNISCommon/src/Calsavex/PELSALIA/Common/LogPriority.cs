/*
 * Serializable record that pairs a LogType with a priority string and a font colour string. The
 * parameterless constructor lets serializers create it, and TranslateLType turns the type's
 * description into display text through the shared Translation dictionary.
 */
using System;
using Logs;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class LogPriority
    {
        public LogPriority()
        {

        }

        public LogPriority(LogType lt, string value)
        {
            Ltype = lt;
            Priority = value;
            // When no colour is given, the text of Log.defaultFontColor is stored, so
            // FontColorString is never left unset by this constructor.
            FontColorString = Log.defaultFontColor.ToString();
        }

        public LogPriority(LogType lt, string value, string fColor)
        {
            Ltype = lt;
            Priority = value;
            FontColorString = fColor;
        }

        #region Properties
        public LogType Ltype { get; set; }

        public string Priority { get; set; }

        public string FontColorString { get; set; }

        public string TranslateLType
        {
            get
            {
                return Translation.dictionary.Instance[Log.GetTypeDescription(Ltype)];
            }
        }

        #endregion

    }
}
