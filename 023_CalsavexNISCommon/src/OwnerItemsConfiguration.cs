/*
 * Saves owned items so that one integration's update replaces only its own items and keeps those
 * of other owners.
 */
using Calsavex.NIS.Common.Essential.EF_XmlToDb;
using System.Linq;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    public abstract class OwnerItemsConfiguration<TConfiguration, TItem, TToMap>
        : ItemsConfigurationFromDataBase<TConfiguration, TItem, TToMap>
        where TConfiguration : ItemsConfigurationFromDataBase<TConfiguration, TItem, TToMap>, new()
        where TItem : class, IOwner, Calsavex.NIS.Common.Entities.IElement
        where TToMap : XmlConfiguration, new()
    {
        public bool SaveWithMerge(List<TItem> newItems, ClientType integrationType)
        {
            if (integrationType != ClientType.Nis)
            {

                // Appends to the caller's own list every stored item that has another owner and is
                // not already present by Contains. For example, stored A(Nis), B(X), C(Y), type X
                // and new [D] saves [D, A, C]. For Nis, the list is saved as given.
                newItems.AddRange(this.Items.Where(s => s.Owner != integrationType).Where(s => !newItems.Contains(s)));
            }
            return Save(newItems);
        }
    }
}
