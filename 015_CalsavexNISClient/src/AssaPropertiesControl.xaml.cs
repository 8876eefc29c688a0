/*
 * Lets the user create or edit an ASSA ABLOY server from a form with name, login, password, IP,
 * port and an alarm-API checkbox. The constructors attach a name validation over the given app
 * objects. That validation gets the existing server's Id, or -1 when a new server is being made.
 * Reading Server checks the required fields and the IP. On the first read it builds a new
 * AssaServer; on later reads it copies the form into the existing one through SetProp. NewDevices
 * wraps that result in a list, which is empty when the form is not ready.
 */
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows.Controls;


namespace Calsavex.NIS.Client
{
    public partial class AssaPropertiesControl : UserControlWithValidationInfo, INewDevice, ISetProp
    {
        /// <summary>
        /// Null until a server is passed in or the Server getter first builds one. After that the
        /// getter updates this same instance instead of creating another.
        /// </summary>
        AssaServer server = null;
        public AssaPropertiesControl()
        {
            InitializeComponent();

            // Titles come from the translation dictionary; the name box starts with a default text
            // the user may overwrite.
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxName.Value = "ASSA ABLOY";
            nTextBoxLogin.Title = Translation.dictionary.Instance["Login"];
            nTextBoxPassword.Title = Translation.dictionary.Instance["Password"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownPort.Title = Translation.dictionary.Instance["Port"];

            setBinding(nTextBoxName);
        }

        /// <summary>
        /// The Server setter runs first and fills every field from the existing object; the
        /// validation then receives that object's Id.
        /// </summary>
        public AssaPropertiesControl(AssaServer server, List<AppObject> list) : this()
        {
            this.Server = server;
            nTextBoxName.validation = new AppObjectNameValidation(server.Id, list);
        }

        public AssaPropertiesControl(List<AppObject> list) : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(-1, list);
        }

        /// <summary>
        /// Only name, login and IP count here, so an empty password or the default port still
        /// passes as complete.
        /// </summary>
        public bool AllSet
        {
            get
            {
                return !(string.IsNullOrWhiteSpace(nTextBoxName.Value)
                    || string.IsNullOrWhiteSpace(nTextBoxLogin.Value)
                    || string.IsNullOrWhiteSpace(nTextBoxIP.Value));
            }
        }

        /// <summary>
        /// Returns null in two ways: missing required fields show a "Set all fields" message, while
        /// an IP that fails validateAddressIP returns null without a message from this getter.
        /// Callers must handle null.
        /// </summary>
        public AssaServer Server
        {
            get
            {
                if (AllSet)
                {
                    if (!validateAddressIP(nTextBoxIP.Value))
                    {
                        return null;
                    }
                    if (server == null)
                    {
                        // The port up-down holds a double and the int cast truncates it, e.g.
                        // 8080.0 gives 8080; an indeterminate checkbox (null) counts as false.
                        server = new AssaServer(this.nTextBoxName.Value,
                                                    this.nTextBoxIP.Value,
                                                    (int)this.nUpDownPort.Value,
                                                    this.nTextBoxLogin.Value,
                                                    this.nTextBoxPassword.Value,
                                                    this.alarmApiCheckBox.IsChecked ?? false);

                    }
                    else
                    {
                        // Edits go into the existing object in place, so anyone holding a
                        // reference to it sees them at once.
                        SetProp();
                    }
                    return server;

                }

                MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], System.Windows.MessageBoxButton.OK);

                return null;
            }
            // The value must not be null, because its properties are read straight away to fill
            // the form. It also becomes the DataContext for bindings.
            set
            {
                server = value;
                this.DataContext = server;
                nTextBoxName.Value = server.Name;
                nTextBoxIP.Value = server.IP;
                this.nUpDownPort.Value = (double)server.Port;
                this.nTextBoxLogin.Value = server.Login;
                this.nTextBoxPassword.Value = server.DecryptedPassword;
                alarmApiCheckBox.IsChecked = server.UseAlarmApi;
            }
        }

        /// <summary>
        /// Each read goes through the Server getter, so it may show a message or create the server.
        /// The list holds zero or one element.
        /// </summary>
        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> appObjects = new List<AppObject>();

                if (Server != null)
                {
                    appObjects.Add(Server);
                }

                return appObjects;
            }
        }

        /// <summary>
        /// Needs server to be non-null. The getter calls it only after its own null check.
        /// </summary>
        public void SetProp()
        {
            server.Name = nTextBoxName.Value;
            server.IP = nTextBoxIP.Value;
            server.Port = (int)this.nUpDownPort.Value;
            server.Login = this.nTextBoxLogin.Value;
            server.DecryptedPassword = this.nTextBoxPassword.Value;
            server.UseAlarmApi = this.alarmApiCheckBox.IsChecked ?? false;
        }
    }
}
