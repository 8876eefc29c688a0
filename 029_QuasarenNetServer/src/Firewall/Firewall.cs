using System;
using System.Collections.Generic;
using System.Net;
using Quasaren.Common.Interfaces;
using Quasaren.Net.Server.Configure;

namespace Quasaren.Net.Firewall
{
    /// <summary>
    /// Connection rules of the servers: the address filter (allow or deny list), the hours in
    /// which connections are taken, the connection limit and the connection time limits.
    /// </summary>
    public class Firewall : IFirewall
    {
        public static Firewall Instance { get; } = new Firewall();

        public FirewallConfig Config { get; set; } = new FirewallConfig();

        public int GetBreakConnectionAfter()
        {
            return Config.BreakConnectionAfter;
        }

        public int GetKeepAliveConnection()
        {
            return Config.KeepAliveConnection;
        }

        public bool TestIpAddress(IPAddress address)
        {
            FirewallConfig config = Config;
            if (config.TimeMode == TimeModeFiltring.UseTimeFiltring && !IsInRange(config.TimeRange, DateTime.Now.TimeOfDay))
                return false;
            switch (config.IpMode)
            {
                case IpModeFiltring.UseAllowList:
                    return IsAddresExistInAllowList(address);
                case IpModeFiltring.UseDenyList:
                    return !IsAddresExistInDenyList(address);
                default:
                    return true;
            }
        }

        public bool IsAddresExistInAllowList(IPAddress address)
        {
            return Contains(Config.AllowList, address);
        }

        public void AddAddressToAllowList(IPAddress address)
        {
            Add(Config.AllowList, address);
        }

        public bool IsAddresExistInDenyList(IPAddress address)
        {
            return Contains(Config.DenyList, address);
        }

        public void AddAddressToDenyList(IPAddress address)
        {
            Add(Config.DenyList, address);
        }

        static bool Contains(List<string> list, IPAddress address)
        {
            lock (list)
                return address != null && list.Contains(address.ToString());
        }

        static void Add(List<string> list, IPAddress address)
        {
            lock (list)
                if (address != null && !list.Contains(address.ToString()))
                    list.Add(address.ToString());
        }

        /// <summary>
        /// A range whose end is before its begin runs over midnight (22:00-06:00).
        /// </summary>
        static bool IsInRange(TimeRange range, TimeSpan time)
        {
            if (range == null)
                return true;
            TimeSpan begin = new TimeSpan(range.BeginHour, range.BeginMinute, range.BeginSecond);
            TimeSpan end = new TimeSpan(range.EndHour, range.EndMinute, range.EndSecond);
            if (begin <= end)
                return time >= begin && time <= end;
            return time >= begin || time <= end;
        }
    }

    [Serializable]
    public class FirewallConfig
    {
        /// <summary>
        /// Most sessions a server keeps (export sessions not counted).
        /// </summary>
        public int MaxConnecion { get; set; } = 100;
        /// <summary>
        /// Seconds after which a connection is closed; zero or less: never.
        /// </summary>
        public int BreakConnectionAfter { get; set; }
        /// <summary>
        /// Seconds a session may go without receiving a frame.
        /// </summary>
        public int KeepAliveConnection { get; set; } = 30;
        public IpModeFiltring IpMode { get; set; } = IpModeFiltring.NoIpFiltring;
        public List<string> AllowList { get; set; } = new List<string>();
        public List<string> DenyList { get; set; } = new List<string>();
        public TimeModeFiltring TimeMode { get; set; } = TimeModeFiltring.NoTimeFiltring;
        public TimeRange TimeRange { get; set; }
    }
}
