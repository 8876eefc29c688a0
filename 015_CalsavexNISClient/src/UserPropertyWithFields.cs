/*
 * Exposes the fields of the selected text element for a property editor. Fields and PossibleFields
 * both read from the first element in the selection. Each returns null when the selection is null
 * or its first element is not a TextElement.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Field Type
	/// </summary>
	public class UserPropertyWithFields : UserProperty
    {
        #region Constructor

        #region UserPropertyWithFields
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instance">Clear Element</param>
        /// <param name="property">This Property</param>
        public UserPropertyWithFields(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {

        }

        #endregion

        #endregion

        #region Fields

        #region Fields

        /// <summary>
        /// Take Fields From Clear Element 
        /// </summary>
        public List<Field> Fields
        {
            get
            {
                List<Field> fields = null;
                // Only _instance[0] is checked, so other selected elements do not affect the list.
                if (_instance != null && _instance[0] is TextElement)
                {
                    fields = (_instance[0] as TextElement).LFields;
                }
                return fields;
            }
        }

        #endregion

        #region PossibleFields


        /// <summary>
        /// Take Possible Fields From Clear Element
        /// </summary>
        public List<Field> PossibleFields
        {
            get
            {
                List<Field> fields = null;
                // Same first-element rule as Fields, but reads PossibleFields instead.
                if (_instance != null && _instance[0] is TextElement)
                {
                    fields = (_instance[0] as TextElement).PossibleFields;
                }
                return fields;
            }
        }

        #endregion

        #endregion        
    }
}
