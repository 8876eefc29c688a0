/*
 * Three panels for a QUASAREN server and its inputs and outputs. The input and output panels show
 * an item's name and path. The server panel is a form whose Server property works both ways:
 * setting it fills every field from an existing server, and reading it checks the form and returns
 * either a new QUASAREN built from the fields or the existing one updated through SetProp. A read
 * gives null when a required field is blank, after a message, or when the IP fails
 * validateAddressIP.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for QUASARENInputPropControl.xaml
    /// </summary>
    public partial class QUASARENInputPropControl : UserControl
    {
        public QUASARENInput input;
        /// <summary>
        /// Fills the name box and a path label made of the translated word for Path, a colon and
        /// input.Path.
        /// </summary>
        public QUASARENInput _Input
        {
            get { return input; }
            set
            {
                input = value;
                nTextBoxName.Value = input.Name;
                labelPath.Content = Translation.dictionary.Instance["Path"] + ": " + input.Path;
            }
        }

        public QUASARENInputPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
        }

        public QUASARENInputPropControl(QUASARENInput input) : this()
        {
            _Input = input;
        }
    }

    /// <summary>
    /// Interaction logic for QUASARENOutputPropControl.xaml
    /// </summary>
    public partial class QUASARENOutputPropControl : UserControl
    {
        public QUASARENOutput output;

        public QUASARENOutput _Output
        {
            set
            {
                output = value;
                // The name box gets the output as its DataContext, so bindings inside it resolve
                // against the output.
                nTextBoxName.DataContext = value;
                nTextBoxName.Value = output.Name;
                labelPath.Content = Translation.dictionary.Instance["Path"] + ": " + output.Path;
            }
        }

        public QUASARENOutputPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
        }

        public QUASARENOutputPropControl(QUASARENOutput output) : this()
        {
            _Output = output;
        }
    }
    /// <summary>
    /// Interaction logic for QUASARENPropControl.xaml
    /// </summary>
    public partial class QUASARENPropControl : UserControlWithValidationInfo, ISetProp
    {
        private QUASAREN server;
        public QUASARENPropControl()
        {
            InitializeComponent();

            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nUpDownPort.Title = Translation.dictionary.Instance["QUASAREN port"];
            nUpDownPortInteg.Title = Translation.dictionary.Instance["RTSP port"];
            nUpDownPortPlay.Title = Translation.dictionary.Instance["PLAY port"];
            nTextBoxLogin.Title = Translation.dictionary.Instance["Login"];
            nTextBoxPassword.Title = Translation.dictionary.Instance["Password"];
            nUpDownPortProxy.Title = Translation.dictionary.Instance["QUASAREN proxy"];
            nUpDownPortIntegProxy.Title = Translation.dictionary.Instance["RTSP proxy"];
            nUpDownPortPlayProxy.Title = Translation.dictionary.Instance["PLAY proxy"];
            // Only the three direct ports are capped at 65535, the largest TCP/UDP port number;
            // the proxy port controls keep their own maximum.
            nUpDownPort.Max = 65535;
            nUpDownPortInteg.Max = 65535;
            nUpDownPortPlay.Max = 65535;

            setBinding(nTextBoxName);
            libraryInfo.Text = $"{Translation.Texts.CompatibleWith} QUASAREN: {Quasaren.Common.Static.Version.QuasarenVersion}";
        }

        public QUASARENPropControl(QUASAREN server, List<AppObject> appObjects) :this()
        {
            Server = server;
            // Set after Server so the name validator gets this server's Id together with the full
            // list of app objects.
            nTextBoxName.validation = new CustomValidation.AppObjectNameValidation(server.Id, appObjects);
        }

        public QUASAREN Server
        {
            get
            {
                // Only IP, login and name are required; ports and password are taken as they
                // stand.
                if (AllSet)
                {
                    if (!validateAddressIP(nTextBoxIP.Value))
                        return null;
                    // server is null only when the panel came from the parameterless constructor;
                    // the new instance is kept in the field, so later reads go through SetProp and
                    // return that same object.
                    if (server == null)
                        server = new QUASAREN(nTextBoxIP.Value, (int)nUpDownPort.Value, (int)nUpDownPortInteg.Value, (int)nUpDownPortPlay.Value, nTextBoxLogin.Value, nTextBoxPassword.Value, nTextBoxName.Value,
                            proxyOption.IsChecked.Value, (int)nUpDownPortProxy.Value, (int)nUpDownPortIntegProxy.Value, (int)nUpDownPortPlayProxy.Value);
                    else
                        SetProp();

                    return server;
                }
                else
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
                // Reached only when AllSet is false; an invalid IP returns earlier without a
                // message here.
                return null;
            }
            set
            {
                DataContext = value;
                server = value;
                nTextBoxName.Value = server.Name;
                nTextBoxIP.Value = server.IP;
                nUpDownPort.Value = server.Port;
                nUpDownPortInteg.Value = server.PortRtsp;
                nUpDownPortPlay.Value = server.PortPlay;
                nTextBoxLogin.Value = server.Login;
                // The form shows and edits the decrypted password, and SetProp writes it back
                // through the same property.
                nTextBoxPassword.Value = server.DecryptedPassword;
                proxyOption.IsChecked = server.EnableProxy;
                nUpDownPortProxy.Value = server.QUASARENProxy;
                nUpDownPortIntegProxy.Value = server.RtspProxy;
                nUpDownPortPlayProxy.Value = server.PlayProxy;

                // Without ServerInfo the label shows only its translated prefix.
                if (server.ServerInfo != null)
                    quasarenSerwerVersion.Text = $"{Translation.Texts.Server}: {server.ServerInfo.Name} {server.ServerInfo.QuasarenVersion}";
                else
                    quasarenSerwerVersion.Text = $"{Translation.Texts.Server}: ";
            }
        }

        public bool AllSet
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(nTextBoxIP.Value) &&
                     !string.IsNullOrWhiteSpace(nTextBoxLogin.Value) &&
                     !string.IsNullOrWhiteSpace(nTextBoxName.Value))
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Copies every field into server without checking AllSet or the IP, and needs server to be
        /// non-null, so it works only after Server has been set or read once.
        /// </summary>
        public void SetProp()
        {
            server.Name = nTextBoxName.Value;
            server.IP = nTextBoxIP.Value;
            server.Port = (int)nUpDownPort.Value;
            server.PortRtsp = (int)nUpDownPortInteg.Value;
            server.PortPlay = (int)nUpDownPortPlay.Value;
            server.Login = nTextBoxLogin.Value;
            server.DecryptedPassword = nTextBoxPassword.Value;
            // IsChecked is a nullable bool, and .Value throws if the checkbox is in its
            // indeterminate state.
            server.EnableProxy = proxyOption.IsChecked.Value;
            server.QUASARENProxy = (int)nUpDownPortProxy.Value;
            server.RtspProxy = (int)nUpDownPortIntegProxy.Value;
            server.PlayProxy = (int)nUpDownPortPlayProxy.Value;
        }
    }
}
