/*
 * Lists the timezones that can still be added to a permission set and turns the chosen ones into
 * new SaikPermissionTimezone objects. The constructor keeps only timezones whose OnlyForKey flag
 * matches keyZones and whose TimezoneId is not already held by a timezone permission in
 * currentPermissions.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions
{
    class AddSaikEmployeeTimezoneViewModel : Saik.SaikPermissions.AddSaikPermisionViewModel
    {
        /// <summary>
        /// keyZones defaults to false, so by default only timezones not marked OnlyForKey are
        /// offered.
        /// </summary>
        public AddSaikEmployeeTimezoneViewModel(INavigator navigator, List<SaikTimeZone> timezones, ObservableCollection<SaikPermission> currentPermissions, bool keyZones = false) : base(navigator)
        {
            WindowName = Translation.Texts.Timezones;
            foreach (var item in timezones)
            {
                if (item.OnlyForKey == keyZones)
                {
                    var dev = currentPermissions.OfType<SaikPermissionTimezone>().Where(x => x.TimezoneId == item.TimezoneId).Count();
                    if (dev == 0)
                    {
                        Items.Add(new Saik.SaikPermissions.AddSaikObjectPermission(item));
                    }
                }
            }
        }

        /// <summary>
        /// Each new permission starts now, has the default end date, Id 0 and priority 0. TableId
        /// is 137 for key-only timezones and 102 otherwise. A failure is logged and rethrown, so
        /// the caller gets no partial list.
        /// </summary>
        public override List<SaikPermission> GetPermissions()
        {
            List<SaikPermission> list = new List<SaikPermission>();
            try
            {
                foreach (var item in ChoosedItems)
                {
                    list.Add(new SaikPermissionTimezone()
                    {
                        TimezoneId = (item as SaikTimeZone).TimezoneId,
                        TimezoneType = (item as SaikTimeZone).TimezoneType,
                        Name = (item as SaikTimeZone).Name,
                        StartDate = DateTime.Now,
                        EndDate = default(DateTime),
                        Id = 0,
                        Priority = 0,
                        TableId = (item as SaikTimeZone).OnlyForKey ? 137 : 102
                    });
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("add saik timezone permission ", ex);
                throw ex;
            }

            return list;
        }
    }
}
