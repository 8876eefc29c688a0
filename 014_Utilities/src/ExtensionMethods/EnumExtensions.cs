/*
 * Enum helpers. One maps the flags set in a value onto a second enum type by member name. The
 * other returns a member's Description attribute text, or its name when there is none.
 */
namespace Utilities.ExtensionMethods
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public static class EnumExtensions
    {
        public static List<TEnum> GetEnumListFromFlags<TEnum>(this Enum byteDataFlags) where TEnum : struct, IConvertible
        {
            var result = new List<TEnum>();

            var dataFlags = byteDataFlags.GetType().GetEnumValues();

            foreach (var item in dataFlags)
            {
                Enum enumItem = (Enum) item;

                // HasFlag is true for a member whose value is zero, so such a member is always
                // included when TEnum has a member of the same name.
                if (byteDataFlags.HasFlag(enumItem))
                {
                    string name = item.ToString();

                    // Names are matched case-sensitively, and set flags with no same-named member
                    // in TEnum are dropped.
                    if (name.EnumExist<TEnum>())
                    {
                        result.Add(name.ToEnum<TEnum>());
                    }
                }
            }

            return result;
        }

        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            // GetName returns null for a value that is not one defined member, such as a
            // combination of flags, and that value falls through to ToString.
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                System.Reflection.FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    DescriptionAttribute attr =
                           Attribute.GetCustomAttribute(field,
                             typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (attr != null)
                    {
                        return attr.Description;
                    }
                }
            }
            return value.ToString();
        }

    }
}
