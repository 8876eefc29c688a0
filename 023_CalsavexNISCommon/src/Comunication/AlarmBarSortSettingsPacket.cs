/*
 * Carries a user's login and a list of alarm bar sort settings; the constructor stores the list
 * reference as passed, so a null list stays null.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common.Comunication
{
    [Serializable]
    public class AlarmBarSortSettingsPacket
    {
        public List<AlarmBarSortSettings> Settings { get; set; }
        public string UserLogin { get; set; }
        public AlarmBarSortSettingsPacket(List<AlarmBarSortSettings> settings, string login)
        {
            this.UserLogin = login;
            this.Settings = settings;
        }
    }
}
