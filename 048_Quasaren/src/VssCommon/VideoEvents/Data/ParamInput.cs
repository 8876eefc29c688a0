/*
 * Tags properties with a translation key and finds a type's tagged properties by reflection, for
 * example Direction on AreaObjectCounters.
 */
using Quasaren.Common.VssCommon.VideoEvents.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quasaren.VssCommon.VideoEvents.Data
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ParamInput :Attribute
    {
        private string translationKey;

        public ParamInput(string translation)
        {
            translationKey = translation;
        }

        public string TranslationKey => translationKey;

        public static List<PropertyInfo> GetParamsProperties(Type objType)
        {
            // Returns an empty list for a null type. Only public properties whose attribute type
            // is exactly ParamInput match, so attributes of a ParamInput subclass are not found.
            return objType?.GetProperties()?.Where(p => p.CustomAttributes?.Any(c => c.AttributeType == typeof(ParamInput)) == true)?.ToList() ?? new List<PropertyInfo>();
        }
    }
}
