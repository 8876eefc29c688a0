using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Виджеты, которые следует отображать только в определенных случаях.
    /// </summary>
    public static class VisualRestrictions
    {
        /// <summary>
        /// Очистка кэша карты от устройств, на которые у клиента нет доступа.
        /// </summary>
        /// <param name="_dev">Кэш карты.</param>
        public static Dictionary<string, UserControl> DeviceFilter(Dictionary<string, UserControl> _dev)
        {
            // Admin, Normal and any unknown client type get the same dictionary instance back
            // unchanged; only KaDeAdmin is filtered.
            switch (ClientInfo.AppClientType)
            {
                case ClientType.KaDeAdmin: return KaDeDeviceFilter(_dev);
                case ClientType.Admin:
                case ClientType.Normal:
                default: return _dev;
            }
        }

        /// <summary>
        /// Returns a new empty dictionary, so KaDeAdmin clients see no map devices; the passed
        /// cache is left untouched.
        /// </summary>
        private static Dictionary<string, UserControl> KaDeDeviceFilter(Dictionary<string, UserControl> _dev)
        {
            return new Dictionary<string, UserControl>();
        }
    }
}
