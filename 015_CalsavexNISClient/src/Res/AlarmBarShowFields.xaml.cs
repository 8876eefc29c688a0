/*
 * Lets a user pick which alarm bar fields are shown: one check box per field flag, with the
 * checked flags OR-ed into a single value and saved. The constructor that takes a list and flags
 * draws the boxes before setting their state, because SetAllCheckBoxes only walks boxes
 * DrawAllCheckBoxes has already added. On OK, GetFields builds the combined value and sends it
 * with the current user's login, unless the server is read-only.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common;
using EnumPopupType = Calsavex.NIS.Client.MessageBoxIcon;


namespace Calsavex.NIS.Client.Res
{
    /// <summary>
    /// Interaction logic for AlarmBarShowFields.xaml
    /// </summary>
    public partial class AlarmBarShowFields : ToolWindowBase
    {
        private List<AlarmBarField> possibleFields;
        public LoggedUser CurrentUser;
        private EnumLogField fields;

        public AlarmBarShowFields()
        {
            this.InitializeComponent();
            CurrentUser = LoggedUser.Instance;
            this.buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            this.labelHeader.Content = Translation.dictionary.Instance["Fields shown to user"];
            this.Title = Translation.dictionary.Instance["Fields"];
        }
        public AlarmBarShowFields(List<AlarmBarField> list, EnumLogField MyFields)
            : this()
        {
            possibleFields = list;
            fields = MyFields;
            DrawAllCheckBoxes();
            SetAllCheckBoxes();
        }

        private void SetAllCheckBoxes()
        {
            foreach (object ob in this.stackPanelMain.Children)
            {
                CheckBox check = ob as CheckBox;
                if (check == null) continue;
                // Date/time and alarm name are forced on and disabled, so GetFields always
                // includes them whatever the saved flags say.
                if ((EnumLogField)((CheckBox)ob).Tag == EnumLogField.LogDateAndTime || (EnumLogField)((CheckBox)ob).Tag == EnumLogField.AlarmName)
                {
                    ((CheckBox)ob).IsChecked = true;
                    ((CheckBox)ob).IsEnabled = false;
                }
                else
                {
                    ((CheckBox)ob).IsChecked = fields.HasFlag((EnumLogField)check.Tag);
                }
            }
        }

        private void DrawAllCheckBoxes()
        {
            foreach (AlarmBarField ast in possibleFields)
            {
                // None has no bits, so HasFlag(None) would always be true; skipping it keeps a
                // meaningless box out of the panel.
                if (ast.Field == EnumLogField.None) continue;
                CheckBox check = new CheckBox();
                check.Content = Translation.dictionary.Instance[ast.FieldName];
                check.FontSize = 14;
                // The flag stored in Tag is what both SetAllCheckBoxes and GetFields read back.
                check.Tag = ast.Field;
                this.stackPanelMain.Children.Add(check);
            }
        }

        private EnumLogField GetFields()
        {
            // Starting from None means no checked boxes yields None; for example, boxes tagged 1
            // and 4 give 5.
            EnumLogField field = EnumLogField.None;
            foreach (object ob in this.stackPanelMain.Children)
            {
                CheckBox check = ob as CheckBox;
                if (check == null) continue;
                if (check.IsChecked.Value)
                {
                    field |= (EnumLogField)check.Tag;
                }
            }
            return field;
        }

        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returning here leaves the window open and sends nothing.
                if (ClientMethods.CheckServerReadOnlyMode())
                {
                    MessageWindow.Show(Translation.Texts.ReadOnlyMode, "", EnumPopupType.Error);
                    return;
                }

                if (MessagesSender.Instance.SaveAlarmBarFieldsVisibility(GetFields(), CurrentUser.Login) == false)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Error"], "", EnumPopupType.Error);
                }
                // The window closes even after a failed save, once the error has been shown.
                DoClose();
            }
            catch (Exception ex)
            {
                // Any exception is logged, reported as a generic error, and the window still
                // closes.
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("AlarmBarShowFields Save ", ex);
                MessageWindow.Show(Translation.dictionary.Instance["Error"], "", EnumPopupType.Error);
                DoClose();
            }
        }
    }
}
