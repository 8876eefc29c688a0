using System;
using System.ComponentModel;

namespace Calsavex.NIS.Common
{
    public static class EnumHelper
    {
        /// <summary>
        /// The text of the value's [Description] attribute, or the value's name when it has none.
        /// </summary>
        public static string Description(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute != null ? attribute.Description : name;
        }
    }
}
