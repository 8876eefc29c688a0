/*
 * Rates a password from Blank 0 up to VeryStrong 5, each with a Description label, plus aliases
 * and a separate Bad code.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.Password
{
    public enum PasswordScore
    {
        [Description("Blank")]
        Blank = 0,
        [Description("Very weak")]
        VeryWeak = 1,
        [Description("Weak")]
        Weak = 2,
        [Description("Medium")]
        Medium = 3,
        [Description("Strong")]
        Strong = 4,
        /// <summary>
        /// VeryStrong has no explicit value and follows Strong 4, so it is 5. Empty, VeryBad and
        /// Good alias 0, 1 and 3, and Bad is 6.
        /// </summary>
        [Description("Very Strong")]
        VeryStrong,
        [System.Xml.Serialization.XmlIgnore] Empty = Blank,
        [System.Xml.Serialization.XmlIgnore] VeryBad = VeryWeak,
        [System.Xml.Serialization.XmlIgnore] Good = Medium,
        Bad = 6
    }
}
