/*
 * Property wrapper that adds nothing to UserProperty beyond its own type, which lets a property be
 * told apart for change-type handling.
 */
using Calsavex.NIS.Common;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

namespace Calsavex.NIS.Client
{
	public class UserPropertyWithChangeType : UserProperty
    {
        #region Constructor
        public UserPropertyWithChangeType(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            
        }
        #endregion
        
    }
}
