/*
 * Edits a property whose stored Value is the Id of an ActionTrigger, while the editor works with
 * trigger names. ItemsStrings lists the names in the order of the triggers given to the
 * constructor. ValueAsString converts between a name and an Id by searching that same list in both
 * directions.
 */
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using Calsavex.NIS.Client;
using Calsavex.NIS.Common;
using System.ComponentModel;
using Calsavex.NIS.Common.ClientSide;
using System;
using Calsavex.NIS.Common.Comunication;
using Utilities;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Triggers Type
	/// </summary>
	public class UserPropertyWithActionTrigger : UserProperty
    {
        /// <summary>
        /// Starts as Collapsed in the constructor. Nothing in this class changes it afterwards.
        /// </summary>
        public Visibility visibility { get; set; }
        public List<ActionTrigger> Items { get; set; }

        #region Constructor

        #region UserPropertyWithActionTrigger
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="property"></param>
        public UserPropertyWithActionTrigger(List<VisualElement> instance, PropertyDescriptor property, List<ActionTrigger> triggers)
            : base(instance, property)
        {
            Items = triggers;
            visibility = Visibility.Collapsed;

        }

        #endregion
        #endregion

        /// <summary>
        /// Builds a new list on each read, in the same order as Items.
        /// </summary>
        public List<string> ItemsStrings
        {
            get
            {
                List<string> strings = new List<string>();
                foreach (var trigger in Items)
                {
                    strings.Add(trigger.Name);
                }
                return strings;
            }
        }

        public string ValueAsString
        {
            get
            {
                object val = Value;
                if (val == null) return null;
                // Value must hold a boxed long, because the unboxing cast needs exactly that type.
                // If no trigger has that Id, the result is null.
                return Items.Where(trigger => trigger.Id==(long)val).Select(trigger=>trigger.Name).FirstOrDefault();
            }
            set
            {
                // The first trigger with a matching name supplies the Id. If no name matches,
                // FirstOrDefault gives 0, and 0 is stored.
                Value=Items.Where(trigger => trigger.Name == value).Select(trigger=>trigger.Id).FirstOrDefault();
            }
        }
    }
}
