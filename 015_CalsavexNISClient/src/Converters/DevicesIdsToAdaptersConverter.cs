using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Client.Converters
{
    /// <summary>
    /// A group's device ids to one checkable entry per device that takes permissions (the devices
    /// screen of the groups), and the checked entries back to ids.
    /// </summary>
    public class DevicesIdsToAdaptersConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var ids = value as List<long> ?? new List<long>();
            return ClientSide.Instance.CurrentAppObjects.Where(x => x is IPermission)
                .Select(x => new PermissionDeviceAdapter(x, ids.Contains(x.Id))).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return ((List<PermissionDeviceAdapter>)value).Where(x => x.IsChecked).Select(x => x.Id).ToList();
        }
    }
}
