/*
 * Offers the app objects that the current client holds as choices for a property. The property
 * must carry a UserPropertyAppObjects attribute, whose Type decides which objects are listed. The
 * list is built once, in the constructor, from ClientSide.Instance.CurrentAppObjects.
 */
using System.ComponentModel;
using System.Net.Configuration;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using Calsavex.NIS.Common.ClientSide;

using System.Linq;
using System.Windows;
using System;
using Calsavex.NIS.Client.Configuration;
using Calsavex.NIS.Client.Controls;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With App Object Type
	/// </summary>
	public class UserPropertyWithAppObject : UserProperty
    {
        #region Poperties Items
        /// <summary>
        /// Take App Object From ClientSide
        /// </summary>
        public List<AppObject> Items { get; set; }
        public Visibility visibility { get; set; }

        #endregion

        #region UserPropertyWithAppObject
        /// <summary>
        /// Constructor
        /// </summary>
        public UserPropertyWithAppObject(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            // The constructor relies on this attribute being present on the property.
            UserPropertyAppObjects attribute = (UserPropertyAppObjects)_property.Attributes[typeof(UserPropertyAppObjects)];
            Type type = attribute.Type;

            // For an interface type, every object that implements it is listed. For a class type,
            // only objects of exactly that type are listed, so subclasses are left out.
            if (type.IsInterface)
            {
                Items = ClientSide.Instance.CurrentAppObjects.Where(x => x.HasInterface(type)).ToList();
            }
            else
            {
                Items = ClientSide.Instance.CurrentAppObjects.Where(x => x.GetType() == type).ToList();
            }

            // The list editor starts as Collapsed.
            visibility = Visibility.Collapsed;
        }

        #endregion
    }
}
