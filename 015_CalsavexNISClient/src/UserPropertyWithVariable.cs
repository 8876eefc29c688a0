/*
 * Edits a property whose stored Value is the Id of a NumericVariableBase, while the editor works
 * with variable names. The variables are passed to the constructor. ValueAsString converts between
 * a name and an Id by searching that list.
 */
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;
using Utilities;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Variable
	/// </summary>
	public class UserPropertyWithVariable : UserProperty
    {
        public Visibility visibility { get; set; }
        /// <summary>
        /// Kept in the order they were given, which is also the order of ItemsStrings.
        /// </summary>
        public List<NumericVariableBase> Items { get; set; }

        #region Constructor

        #region UserPropertyWithVariable
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="property"></param>
        public UserPropertyWithVariable(List<VisualElement> instance, PropertyDescriptor property, List<NumericVariableBase> variables)
            : base(instance, property)
        {
            Items = variables;
            visibility = Visibility.Collapsed;

        }

        #endregion
        #endregion

  
        public List<string> ItemsStrings
        {
            get
            {
                List<string> itemsStrings = new List<string>();
                foreach (var item in Items)
                {
                    itemsStrings.Add(item.Name);
                }
                return itemsStrings;
            }
        }

        public string ValueAsString
        {
            get
            {
                object val = Value;
                if (val == null) return null;

                // Value must be a boxed long. If no variable has that Id, the result is null.
                return Items.Where(i => i.Id == (long)val).Select(i => i.Name).FirstOrDefault();
            }
            set
            {
                // The first variable with a matching name supplies the Id. If no name matches,
                // FirstOrDefault gives 0, and 0 is stored.
                Value=Items.Where(i => i.Name==value).Select(i => i.Id).FirstOrDefault();
            }
        }
    }
}
