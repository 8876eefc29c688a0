/*
 * Edits a KaDe object through a form of three text fields: a name, a communication password and a
 * database file path. When an object is passed in, the fields are filled from it. Reading Server
 * checks the form first: it needs a name and a password that passes IsValidPassword. If both pass,
 * it either creates a new KaDe from the fields or writes the fields back into the held instance.
 * The password box accepts only digit keys and pushes the fields into the held object when it
 * loses focus. Clicking the database box opens a picker for an .mdb file.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    public partial class KaDePropControl : UserControlWithValidationInfo
    {
        /// <summary>
        /// The object being edited. It is null until Server is assigned or the getter first builds
        /// one; after that, SetProp updates this same instance in place.
        /// </summary>
        private KaDe server;

        public KaDePropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxPassword.Title = Translation.dictionary.Instance["Communication password"];
            nTextBoxDatabase.Title = Translation.dictionary.Instance["Database"];
            setBinding(nTextBoxName);
        }

        public KaDePropControl(KaDe server)
            : this()
        {
            Server = server;
        }

        public KaDePropControl(KaDe server, System.Collections.Generic.List<AppObject> appObjects)
            : this(server)
        {
            // Replaces the name box's validation so the name is checked against the given objects,
            // passing this server's Id along with them.
            nTextBoxName.validation = new AppObjectNameValidation(server.Id, appObjects);
        }

        public KaDe Server
        {
            get
            {
                // Both checks are evaluated before branching so that each of the four combinations
                // gets its own result. Only when both pass is an object returned; otherwise a
                // message names the failed checks and null is returned.
                bool passwOk = IsValidPassword();

                if (AllSet && passwOk)
                {
                    // The first successful read with no object creates one from the fields. Later
                    // reads copy the fields onto the same instance, so anyone already holding it
                    // sees the edits.
                    if (server == null)
                    {
                        server = new KaDe(nTextBoxName.Value, nTextBoxPassword.Value, nTextBoxDatabase.Value);
                    }
                    else
                    {
                        SetProp();
                    }
                    return server;
                }
                else if (!AllSet && passwOk)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                else if (AllSet && !passwOk)
                {
                    MessageWindow.Show(GetMessageInvalidPassword(), MessageBoxButton.OK, MessageBoxImage.None);
                }
                else
                {
                    // Both checks failed, so the two messages are shown stacked on separate lines.
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"] + System.Environment.NewLine + GetMessageInvalidPassword(), MessageBoxButton.OK, MessageBoxImage.None);
                }
                return null;
            }
            set
            {
                // Values are copied from the object into the boxes only here. Edits reach the
                // object only through SetProp, which the getter and the password LostFocus handler
                // call.
                DataContext = value;
                this.server = value;

                nTextBoxName.Value = this.server.Name;
                nTextBoxPassword.Value = this.server.DecryptedPassword;
                nTextBoxDatabase.Value = this.server.DatabasePath;
            }
        }

        /// <summary>
        /// Only the name is required; the password and database may be left empty.
        /// </summary>
        public bool AllSet { get { return !string.IsNullOrWhiteSpace(nTextBoxName.Value); } }

        /// <summary>
        /// Checks length only: an empty or whitespace-only password passes, and so does one of
        /// exactly four characters. For example, "" and "1234" pass, while "123" fails. Restricting
        /// the input to digits is left to the KeyDown handler.
        /// </summary>
        public bool IsValidPassword()
        {
            bool isValid = false;
            if (string.IsNullOrWhiteSpace(nTextBoxPassword.Value))
            {
                isValid = true;
            }
            else
            {
                if (nTextBoxPassword.Value.Length == 4)
                {
                    isValid = true;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Needs a held server. It overwrites all three properties from the boxes, with the
        /// password going through DecryptedPassword.
        /// </summary>
        public void SetProp()
        {
            server.Name = nTextBoxName.Value;
            server.DecryptedPassword = nTextBoxPassword.Value;
            server.DatabasePath = nTextBoxDatabase.Value;
        }

        #region Events

        private void nTextBoxDatabase_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only an OK result changes the path, so cancelling the dialog keeps the previous
            // value.
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.DefaultExt = ".mdb";
            fileDialog.Filter = Translation.dictionary.Instance["Database"] + " (.mdb)|*.mdb";

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                nTextBoxDatabase.Value = fileDialog.FileName;
            }
        }

        private void nTextBoxPassword_LostFocus(object sender, RoutedEventArgs e)
        {
            // Guarded because no object exists until Server is set or first read successfully.
            if (server != null) SetProp();
        }

        private void nTextBoxPassword_KeyDown(object sender, KeyEventArgs e)
        {
            // Starts as handled, so any key other than the top-row or keypad digits 0-9 is
            // swallowed and shows the password message. Digit keys are left unhandled so the box
            // receives them.
            bool Handled = true;
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                Handled = false;
            }
            else
            {
                MessageWindow.Show(GetMessageInvalidPassword(), MessageBoxButton.OK, MessageBoxImage.None);
            }
            e.Handled = Handled;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Builds a two-line message: the field title, then the 'incorrect' text and the four-digit
        /// rule, each taken from the translation dictionary.
        /// </summary>
        private string GetMessageInvalidPassword()
        {
            return Translation.dictionary.Instance["Communication password"] + "." + System.Environment.NewLine +
                   Translation.dictionary.Instance["Incorrect"] + ". " + Translation.dictionary.Instance["Four digits (0000-9999)"] + ".";
        }

        #endregion
    }
}
