/*
 * Lets the user name an element group and returns it as the only new device. A new-group control
 * builds its name validation with id -1, while an edit control passes the group's Id and loads the
 * group as both field and DataContext. The first valid read of ElementGroup builds a group from
 * the typed name and keeps it; later reads write the name into that same instance.
 */
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ElementGroupControl.xaml
    /// </summary>
    public partial class ElementGroupControl : UserControlWithValidationInfo, ISetProp, INewDevice
    {
        private ElementGroup element;
        public ElementGroupControl()
        {
            InitializeComponent();
            setBinding(nTextBoxName);
        }

        public ElementGroupControl(List<AppObject> appObjects, long id = -1) : this()
        {
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(id, appObjects);
        }

        public ElementGroupControl(ElementGroup element, List<AppObject> appObjects) : this(appObjects, element.Id)
        {
            ElementGroup = element;
        }

        /// <summary>
        /// A blank name makes every read show the 'Set all fields' window and return null, so
        /// reading this property has side effects.
        /// </summary>
        public ElementGroup ElementGroup
        {
            get
            {
                if (FieldsAreSet)
                {
                    if (this.element == null)
                    {
                        element = new ElementGroup(nTextBoxName.Value, 0);
                    }
                    else
                    {
                        SetProp();
                    }
                    return element;
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"]);
                    return null;
                }
            }
            set
            {
                this.element = value;
                DataContext = value;
            }
        }

        public bool FieldsAreSet
        {
            get
            {
                return !string.IsNullOrWhiteSpace(nTextBoxName.Value);
            }
        }

        public List<AppObject> NewDevices
        {
            get
            {
                var list = new List<AppObject>();
                if (ElementGroup != null) list.Add(ElementGroup);
                return list;
            }
        }

        /// <summary>
        /// Needs element to be set first; called with none it throws instead of creating one.
        /// </summary>
        public void SetProp()
        {
            element.Name = nTextBoxName.Value;
        }
    }
}
