/*
 * Lists key states from no key, through levels of update need, to expiry, with values 0 to 5.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.CaltetoEnums
{
    public enum KeyStatus
    {
        /// <summary>
        /// Description texts give readable labels fetched by reflection. NotApplicable is 0, so
        /// default(KeyStatus) reads as no key.
        /// </summary>
        [Description("Not applicable (no key exists)")]
        NotApplicable = 0,
        [Description("No update required")]
        NoUpdateRequired = 1,
        [Description("Update recommended")]
        UpdateRecommended = 2,
        [Description("Update required")]
        UpdateRequired = 3,
        [Description("Reedition required")]
        ReeditionRequired = 4,
        [Description("Key expired")]
        KeyExpired = 5
    }
}
