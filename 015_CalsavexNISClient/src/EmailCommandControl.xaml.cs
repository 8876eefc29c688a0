/*
 * Edits a mail-sending command reaction. The SMTP server, port, SSL flag, sender, subject,
 * recipients, message body and login are held in child controls, and NewCommandReaction copies
 * values between those controls and a SendMailReaction in both directions. Recipients live in the
 * lEmailes list, which the list view displays; the add and delete handlers change that list and
 * then rebind the view. The getter routes the reaction through controlCommandReaction and returns
 * what comes back, while the setter pushes the reaction into that control and calls SetControls.
 * The Is...Empty and check methods let callers test required fields before using the reaction.
 */
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Code behind for the e-mail command control.
    /// </summary>
    public partial class EmailCommandControl : UserControl, INewCommandReaction
    {
        private string newMail = string.Empty;

        /// <summary>
        /// Recipients shown in listViewEmails. A plain List raises no change notifications, which
        /// is why every change below sets ItemsSource to null and back.
        /// </summary>
        public System.Collections.Generic.List<Email> lEmailes;

        /// <summary>
        /// Holds e-mail mask pattern
        /// </summary>
        public static Regex regEmail = new Regex(@"\b[A-Z0-9_%-]+@[A-Z0-9.-]+\.[A-Z]{2,4}\b", RegexOptions.IgnoreCase);

        private Email newEmail;

        private SendMailReaction commandReaction;

        public CommandReaction NewCommandReaction
        {
            get
            {
                // The reaction is created on first read and reused afterwards, until
                // controlCommandReaction hands back a different object.
                if (commandReaction == null)
                {
                    commandReaction = new SendMailReaction();
                }
                commandReaction.SMTP = nTextBoxSMTP.Value;
                commandReaction.SSL = CheckboxSsl.IsChecked.Value;
                commandReaction.SMTPPort = (int)nUpDownPort.Value;
                commandReaction.From = nTextBoxFrom.Value;
                commandReaction.Subject = nTextBoxSubject.Value;
                // Recipients are cleared and rebuilt from the list view items, so the reaction
                // holds exactly the addresses shown, in display order.
                commandReaction.AddresseList.Clear();
                foreach (Email conn in listViewEmails.Items)
                {
                    commandReaction.AddresseList.Add(conn.Name);
                }
                commandReaction.Text = textBoxMessage.Text;
                commandReaction.DecryptedUsername = nTextBoxLogin.Value;
                commandReaction.DecryptedPassword = nTextBoxPassword.Value;
                // The filled reaction is handed to controlCommandReaction and read back. The
                // as-cast leaves commandReaction null if that control returns something other than
                // a SendMailReaction.
                controlCommandReaction.NewCommandReaction = commandReaction;
                commandReaction = controlCommandReaction.NewCommandReaction as SendMailReaction;
                return commandReaction;
            }
            set
            {
                commandReaction = value as SendMailReaction;
                nTextBoxSMTP.Value = commandReaction.SMTP;
                CheckboxSsl.IsChecked = commandReaction.SSL;
                nUpDownPort.Value = commandReaction.SMTPPort;
                nTextBoxFrom.Value = commandReaction.From;
                nTextBoxSubject.Value = commandReaction.Subject;
                // Each stored address is appended to lEmailes, and the view is rebound with the
                // last added row selected.
                foreach(var adresse in commandReaction.AddresseList)
                {
                    var connectionHolder = new Email();
                    connectionHolder.Name = adresse;
                    lEmailes.Add(connectionHolder);
                    listViewEmails.ItemsSource = null;
                    listViewEmails.ItemsSource = lEmailes;
                    listViewEmails.SelectedIndex = listViewEmails.Items.Count - 1;
                }
                textBoxMessage.Text = commandReaction.Text;
                nTextBoxLogin.Value = commandReaction.DecryptedUsername;
                nTextBoxPassword.Value = commandReaction.DecryptedPassword;
                // The shared part goes to controlCommandReaction last, and SetControls then
                // refreshes that control from it.
                controlCommandReaction.NewCommandReaction = commandReaction;
                controlCommandReaction.SetControls();
            }
        }
        
        public EmailCommandControl()
        {
            InitializeComponent();
            nTextBoxSMTP.Title = Translation.dictionary.Instance["Server (SMTP)"];
            nUpDownPort.Title = Translation.dictionary.Instance["Port"];
            nTextBoxFrom.Title = Translation.dictionary.Instance["Sender"];
            nTextBoxSubject.Title = Translation.dictionary.Instance["Subject"];
            labelAddressee.Content = Translation.dictionary.Instance["Addressee"];
            labelMessage.Content = Translation.dictionary.Instance["Message"];
            nTextBoxLogin.Title = Translation.dictionary.Instance["Login"];
            nTextBoxPassword.Title = Translation.dictionary.Instance["Password"];

            if (lEmailes == null)
            {
                lEmailes = new System.Collections.Generic.List<Email>();
            }
            listViewEmails.ItemsSource = lEmailes;
            listViewEmails.SelectedIndex = -1;
            // 65535 is the highest TCP port number.
            nUpDownPort.Max = 65535;
            // The control is its own DataContext, so its XAML can bind to its own properties.
            this.DataContext = this;
        }

        public EmailCommandControl(CommandReaction cr) : this()
        {
            // The parameterless constructor runs first, so all child controls exist before the
            // setter writes into them.
            NewCommandReaction = cr;
        }

        private void button_Add_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is prefilled with newMail, which keeps a rejected entry so the user can
            // correct it.
            Calsavex.NIS.Common.ClientSide.InputWindowResult result = GlobalMethods.GetInputWindowResult(string.Empty, "e-Mail:", newMail);
            if (result.DialogResult)
            {
                newMail = result.Output;
                if (regEmail.IsMatch(newMail))
                {
                    newEmail = new Email();
                    newEmail.Name = newMail;
                    lEmailes.Add(newEmail);
                    listViewEmails.ItemsSource = null;
                    listViewEmails.ItemsSource = lEmailes;
                    listViewEmails.SelectedIndex = listViewEmails.Items.Count - 1;
                    // Cleared only after a successful add, so the next dialog opens empty.
                    newMail = string.Empty;
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Wrong e-Mail address"]);
                    // Rejected input reopens the dialog by calling this handler again; cancelling
                    // the dialog ends the chain.
                    button_Add_Click(sender, e);
                }
                
            }
        }

        private void button_Del_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no row is selected; otherwise the selected Email is removed
            // from lEmailes by reference.
            if (listViewEmails.SelectedItem is Email)
            {
                Email conn = (Email)listViewEmails.SelectedItem;
                lEmailes.Remove(conn);
                listViewEmails.ItemsSource = null;
                listViewEmails.ItemsSource = lEmailes;
            }
        }
        
        public bool check_If_List_Contains_at_least_one_mail()
        {
            bool containsMail = false;
            // True once at least one recipient is listed, whatever the selection.
            if (lEmailes.Count() > 0)
            {
                containsMail = true;
            }
            else
            {
                containsMail = false;
            }
            return containsMail;
        }

        public bool IsSubjectEmpty()
        {
            bool isEmpty = true;
            // A null, empty or whitespace-only subject counts as empty; the other Is...Empty
            // methods apply the same test to their own fields.
            if(!String.IsNullOrWhiteSpace(nTextBoxSubject.Value))
            {
                isEmpty = false;
            }
            return isEmpty;
        }

        public bool IsSerwerEmpty()
        {
            bool isEmpty = true;
            if (!String.IsNullOrWhiteSpace(nTextBoxSMTP.Value))
            {
                isEmpty = false;
            }
            return isEmpty;
        }

        public bool IsLoginEmpty()
        {
            bool isEmpty = true;
            if (!String.IsNullOrWhiteSpace(nTextBoxLogin.Value))
            {
                isEmpty = false;
            }
            return isEmpty;
        }

        public bool IsPasswordEmpty()
        {
            bool isEmpty = true;
            if (!String.IsNullOrWhiteSpace(nTextBoxPassword.Value))
            {
                isEmpty = false;
            }
            return isEmpty;
        }
    }

    /// <summary>
    /// Wraps one recipient address in Name, so the list view can show it and return it as an item.
    /// </summary>
    public class Email
    {
        public string Name { get; set; }

        public Email()
        { }


    }
}
