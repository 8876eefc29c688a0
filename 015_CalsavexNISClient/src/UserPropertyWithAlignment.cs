/*
 * Edits a horizontal-alignment property that is stored as an integer. The editor shows translated
 * names instead of raw values. Items holds the translated names of Left, Center and Right in enum
 * order, with Stretch left out. ValueAsString converts between an integer position and a
 * translated name through that list.
 */
using System.Windows;
using System.Collections.Generic;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Comunication;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Alignment Type.
	/// </summary>
	public class UserPropertyWithAlignment : UserProperty
    {
        #region Properties Items
        /// <summary>
        /// Take Alignment As Strings.
        /// </summary>
        public List<string> Items { get; set; }
        #endregion

        #region Constructor

        #region UserPropertyWithAlignment
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="instance">Clear ELement</param>
        /// <param name="property">This Property</param>
        public UserPropertyWithAlignment(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            // Enum.GetNames returns the names in value order: Left, Center, Right, Stretch.
            List<string> items = new List<string>(System.Enum.GetNames(typeof(HorizontalAlignment)));
            // Once Stretch is removed, list positions 0, 1 and 2 still match the values of Left,
            // Center and Right.
            items.Remove(HorizontalAlignment.Stretch.ToString());
            List<string> tranlatedItems = new List<string>();
            foreach(var item in items)
            {
                // Each name is looked up in the translation dictionary, so Items holds display
                // text rather than enum names.
                tranlatedItems.Add(Translation.dictionary.Instance[item]);
            }
            Items = tranlatedItems;
        }

        #endregion

        #endregion        

        #region Properties

        #region ItemsStrings
        /// <summary>
        /// Returns a new copy of Items on each read.
        /// </summary>
        public List<string> ItemsStrings
        {
            get
            {
                List<string> strings = new List<string>();
                foreach(var item in Items)
                {
                    strings.Add(item);
                }
                return strings;
            }
        }
        #endregion

        #region ValueAsString

        /// <summary>
        /// Sets Or Gets Value But As An String
        /// </summary>
        public string ValueAsString
        {
            get
            {
                string res = string.Empty;
                if (Value != null)
                {
                    // Value is used as a list position. For example, Value 2 gives Items[2], the
                    // translated text for Right.
                    res = Items[(int)Value];
                }
                return res;
            }
            set
            {
                // A string that is not in Items gives -1 from IndexOf.
                Value = Items.IndexOf(value);
            }
        }

        #endregion

        public string Description1
        {
            get
            {
                // Reads the Desc of the UserPropertyDescription attribute on the described
                // property.
                return ((UserPropertyDescription)_property.Attributes[typeof(UserPropertyDescription)]).Desc;
            }
        }
        #endregion
    }
}
