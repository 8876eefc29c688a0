/*
 * Converts an AccessGroup into display text for one-way bindings, using translated labels for the
 * full and no-access groups and the group's own name otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Translation;
using Calsavex.NIS.Common.AccessGroups;


namespace Calsavex.NIS.Client.Cards
{
    internal sealed class AccessGroupToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var accessGroup = value as AccessGroup;
            if (accessGroup != null)
            {
                // Full access is tested first, so a group flagged both ways shows the full-access
                // label.
                if (accessGroup.IsFullAccess)
                {
                    return dictionary.Instance["FullAccess"];
                }
                if (accessGroup.IsNoAccess)
                {
                    return dictionary.Instance["NoAccess"];
                }
                return accessGroup.Name;
            }
            // Null or any other type shows as empty text.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding back is unsupported.
            throw new NotSupportedException();
        }
    }
}
