/*
 * Lists the keys that can still be added to a permission set and builds new SaikPermissionKey
 * objects from the chosen ones. Only the SaikDeviceChild entries of the keys list are offered.
 * Those whose KeyId already appears in a key permission in currentPermissions are left out. The
 * full keys list is kept so GetPermissions can look up each key's parent.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Saik;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Client.Permissions.Saik.SaikPersonPermissions
{
    class AddSaikKeyPermissionViewModel : Saik.SaikPermissions.AddSaikPermisionViewModel
    {
        List<AppObject> children = new List<AppObject>();
        public AddSaikKeyPermissionViewModel(INavigator navigator, List<AppObject> keys, System.Collections.ObjectModel.ObservableCollection<SaikPermission> currentPermissions) : base(navigator)
        {
            children = keys;
            WindowName = Translation.Texts.Keys;
            foreach (var item in keys.OfType<SaikDeviceChild>().ToList())
            {
                var dev = currentPermissions.OfType<SaikPermissionKey>().Where(x => x.KeyId == item.KeyId).Count();
                if (dev == 0)
                {
                    Items.Add(new Saik.SaikPermissions.AddSaikObjectPermission(item));
                }
            }
        }

        public override List<SaikPermission> GetPermissions()
        {
            List<SaikPermission> list = new List<SaikPermission>();
            try
            {
                foreach (var item in ChoosedItems)
                {
                    string name = "";
                    // The membership name is the Name of the first entry in the keys list whose Id
                    // equals the key's ParentId, or empty when none matches.
                    var a = children.Where(x => x.Id == (item as SaikDeviceChild).ParentId).FirstOrDefault();
                    if (a != null)
                        name = a.Name;
                    // New key permissions start now with the default end date, Id 0, priority 0
                    // and TableId 100, and carry the key's Pin as Code. A failure is logged and
                    // rethrown.
                    list.Add(new SaikPermissionKey()
                    {
                        KeyId = (item as SaikDeviceChild).KeyId,
                        Name = (item as SaikDeviceChild).Name,
                        StartDate = DateTime.Now,
                        EndDate = default(DateTime),
                        Id = 0,
                        Priority = 0,
                        TableId = 100,
                        Code = (item as SaikDeviceChild).Pin,
                        Membership = name
                    });
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("add saik key permission ", ex);
                throw ex;
            }

            return list;
        }
    }
}
