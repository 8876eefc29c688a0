/*
 * Edits a property whose value is an AspectRatioMode, and shows translated names for it.
 * AspectRatioModes holds the raw enum names and ItemsStrings holds their translations at the same
 * positions. ValueAsString uses a position in one list to read from the other.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Aspect Ratio Type.
	/// </summary>
	public class UserPropertyWithAspectRatio : UserProperty
    {
        #region Properties 
        /// <summary>
        /// Untranslated enum names, in the order given by Enum.GetNames.
        /// </summary>
        public List<string> AspectRatioModes { get; set; }
        #endregion

        #region Constructor

        #region UserPropertyWithAspectRatio
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="instance">Clear ELement</param>
        /// <param name="property">This Property</param>
        public UserPropertyWithAspectRatio(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            // Enum.GetNames already returns a new array, so the result is copied into a list.
            AspectRatioModes = new List<string>(System.Enum.GetNames(typeof(AspectRatioMode))).ToList();
            ItemsStrings = new List<string>();
            foreach(var aspectRatioMode in AspectRatioModes)
            {
                // Added in the same order as AspectRatioModes, so equal indexes mean the same mode
                // in both lists.
                ItemsStrings.Add(Translation.dictionary.Instance[aspectRatioMode]);
            }
         
            
        }

        #endregion

        #endregion

        #region ItemsStrings

        public List<string> ItemsStrings { get; set; }

        #endregion

        #region Properties

        #region ValueAsString
        /// <summary>
        /// Sets Or Gets Value But As An String
        /// </summary>
        public string ValueAsString
        {
            get
            {

                if (Value != null)
                {
                    // The value's enum name is looked up among the raw names, and the translation
                    // at that position is returned. For example, a value whose name sits at index
                    // 1 returns ItemsStrings[1].
                    int index =AspectRatioModes.IndexOf((string)Value.ToString());
                    return ItemsStrings[index];
                }
                return string.Empty;
            }
            set
            {
                // The reverse mapping: the translated text is found in ItemsStrings, and the raw
                // name at the same index is stored as Value. Value then holds a string, not the
                // enum value.
                int index = ItemsStrings.IndexOf(value.ToString());
                Value = AspectRatioModes[index];
            }
        }

        #endregion

        #endregion        

    }
}
