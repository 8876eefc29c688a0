/*
 * Lets the user choose which fields are shown to them. A check box is drawn for each candidate
 * field, tagged with the field Id, and boxes whose Id is in the current list start checked. On OK
 * the current list is cleared and refilled with the candidate fields whose boxes are ticked. When
 * a non-null list was passed in, that same list object is changed in place, which is how the
 * choice reaches the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Translation;

using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for FieldListWindow.xaml
    /// </summary>
    public partial class FieldListWindow : ToolWindowBase
    {
        List<Field> possibleFields;
        List<Field> fields;

        public FieldListWindow()
        {
            InitializeComponent();
            Title = "";
            buttonCancel.Content = dictionary.Instance["Cancel"];
            labelHeader.Content = dictionary.Instance["Fields shown to user"];
        }

        public FieldListWindow(List<Field> list, List<Field> fields)
            : this()
        {
            possibleFields = list;
            // Kept by reference so OK edits the caller's list; if null, OK replaces it with a new
            // list held by this window.
            this.fields = fields;
            // Boxes must exist before SetAllCheckBoxes runs, because it reads their Tags.
            DrawAllCheckBoxes();
            SetAllCheckBoxes();
        }

        private void SetAllCheckBoxes()
        {
            if (this.fields != null)
            {
                foreach (UIElement element in stackPanelMain.Children)
                {
                    // A box is checked when any field in the current list shares its Tag Id: Tag 3
                    // with field Ids {1, 3} gives checked, Tag 2 gives unchecked.
                    if (element is CheckBox)
                    {
                        (element as CheckBox).IsChecked = (from field in this.fields.Cast<Field>() where (int)(element as CheckBox).Tag == field.Id select field).Count() > 0;
                    }
                }
            }
        }

        private void DrawAllCheckBoxes()
        {
            foreach(Field field in possibleFields)
            {
                CheckBox cb = new CheckBox();
                cb.Content = field.Name;
                cb.FontSize = 14;
                cb.Tag = field.Id;

                stackPanelMain.Children.Add(cb);
            }
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            if (fields == null)
            {
                fields = new List<Field>();
            }
            // Clearing first makes unticked fields drop out; each ticked box then adds every
            // candidate field whose Id matches its Tag.
            fields.Clear();
            foreach (UIElement element in stackPanelMain.Children)
            {
                if (element is CheckBox)
                {
                    if ((element as CheckBox).IsChecked.Value)
                    {
                        foreach (Field field in possibleFields)
                        {
                            if (field.Id == (int)((element as CheckBox).Tag))
                            {
                                fields.Add(field);
                            }
                        }
                    }
                }
            }
            // Closes through DoClose without setting DialogResult.
            DoClose();
        }
    }
}
