/*
 * Maps ParamStatus values to display texts through a fixed table, with None mapped to an empty
 * string.
 */
using Quasaren.Common.Enums;
using System.Collections.Generic;

namespace Quasaren.Common.Static
{
    public static class StatusReportHelper
    {
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for any status not listed in the
        /// table.
        /// </summary>
        public static string GetStatusTranslation(ParamStatus status) => ParamStatusTranslations[status];

        private static Dictionary<ParamStatus, string> ParamStatusTranslations = new Dictionary<ParamStatus, string>
        {
            { ParamStatus.Ok, StaticTexts.text_OK},
            { ParamStatus.InBadCondition, StaticTexts.text_inBadCondition},
            { ParamStatus.Damage, StaticTexts.text_Damage},
            { ParamStatus.Unsupported, StaticTexts.text_unsupportedFunction},
            { ParamStatus.Unknown, StaticTexts.text_unknown},
            { ParamStatus.None, ""},
        };
    }
}
