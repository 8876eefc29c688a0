/*
 * Edits a numbered element that is bound directly to its object. NewDevices refuses the element
 * when another one of the exact same runtime type, under the same parent, already has its number.
 * The name falls back to a translated default plus the number when it is left blank.
 */
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class SimpleElemWithNbPropControl : UserControl, INewDevice
    {
        private SimpleElemWithNb newSimpleElem;
        private List<AppObject> appObjects;
        private string nameDictionaryKey;

        public SimpleElemWithNbPropControl(SimpleElemWithNb simpleElem)
        {
            InitializeComponent();
            newSimpleElem = simpleElem;
            DataContext = newSimpleElem;
            nTextBoxName.IsEnabled = simpleElem.NameIsEditable;
            // The key is translated and combined with the number each time DefaultName is read, so
            // the default follows the current Nb.
            nameDictionaryKey = simpleElem.DefaultNameDictionaryKey;
        }

        /// <summary>
        /// Used when adding an element. The devices list is what NewDevices checks for duplicate
        /// numbers.
        /// </summary>
        public SimpleElemWithNbPropControl(SimpleElemWithNb simpleElem, List<AppObject> devices)
            : this(simpleElem)
        {
            appObjects = devices;
            nUpDownNb.IsEnabled = true;
            // Elements implementing IListecInputOutput keep the number box disabled.
            if (simpleElem is IListecInputOutput)
            {
                nUpDownNb.IsEnabled = false;
            }

            nUpDownNb.Max = simpleElem.MaxNb;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                // Uses exact type equality, so a subclass or base class with the same number does
                // not count. For example, an existing element of the same type with ParentId 4 and
                // Nb 2 blocks a new one with ParentId 4 and Nb 2, but not one with Nb 3.
                int itemsWithSameNumberAndOfTheSameType =
                    (from devices in appObjects.OfType<SimpleElemWithNb>()
                     where devices.GetType() == newSimpleElem.GetType()
                     select devices).Where(
                         x => x.ParentId == newSimpleElem.ParentId && x.Nb == newSimpleElem.Nb).Count();
                if (itemsWithSameNumberAndOfTheSameType > 0)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Element with that address already exists"], MessageBoxButton.OK, MessageBoxImage.None);
                    // Null rather than an empty list marks the rejection.
                    return null;
                }

                return new List<AppObject>() { newSimpleElem };
            }
        }

        private string DefaultName
        {
            get
            {
                // For example, Nb 7 gives the translated text followed by " 7".
                return Translation.dictionary.Instance[nameDictionaryKey] + " " + newSimpleElem.Nb;
            }
        }

        private void nTextBoxName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Checks the bound object's Name, not the text box directly.
            if (string.IsNullOrWhiteSpace(newSimpleElem.Name))
            {
                newSimpleElem.Name = DefaultName;
                MessageWindow.Show(Translation.dictionary.Instance["NameOfTheElementIsEmpty. DefaultNameWillBeSet."], MessageBoxButton.OK, MessageBoxImage.None);
            }
        }
    }
}
