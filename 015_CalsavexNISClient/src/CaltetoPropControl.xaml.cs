/*
 * Edits the connection settings of a Calteto server: name, IP address, port and encoder ID.
 * Assigning a server fills the controls. Reading Server checks that all three text fields hold
 * text and that the IP passes validateAddressIP. It then either builds a new server from the
 * controls or writes them into the existing one through SetProp. NewDevices wraps that result, so
 * it comes back empty whenever the getter yields null.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Calsavex.NIS.Client
{
    public partial class CaltetoPropControl : UserControlWithValidationInfo, INewDevice, ISetProp
    {
        private Calsavex.NIS.Common.Calteto server;
   
        public CaltetoPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            // These are the defaults for a new server: the loopback address and port 9998, with
            // the port box capped at 65535, the largest 16-bit port number.
            nTextBoxIP.Value = "127.0.0.1";
            nUpDownPort.Title = Translation.dictionary.Instance["Port"];
            nUpDownPort.Value = 9998;
            nUpDownPort.Max = 65535;
            nTextBoxEncoderID.Title = "Encoder ID";
            setBinding(nTextBoxName);
        }

        public CaltetoPropControl(List<AppObject> appObjects)
            : this()
        {
            nTextBoxName.validation = new AppObjectNameValidation(-1, appObjects);
        }

        public CaltetoPropControl(Common.Calteto server, List<AppObject> appObjects)
            : this()
        {
            Server = server;
            nTextBoxName.validation = new AppObjectNameValidation(Server.Id, appObjects);
        }

        public Common.Calteto Server
        {
            get
            {
                // With any field blank, the getter skips validation and returns the stored server
                // unchanged, which is null when a server is being added. No message is shown here.
                if (AllSet)
                {
                    // A rejected IP returns null even when a server is already stored.
                    if (!validateAddressIP(nTextBoxIP.Value))
                        return null;
                    if (server == null)
                    {
                        server = new Calsavex.NIS.Common.Calteto(nTextBoxName.Value, nTextBoxIP.Value, (int)nUpDownPort.Value, nTextBoxEncoderID.Value);
                    }
                    else
                    {
                        SetProp();
                    }
                }
                return server;
            }
            set
            {
                this.DataContext = value;
                this.server = value;

                nTextBoxName.Value = server.Name;
                nTextBoxIP.Value = server.IP;
                nUpDownPort.Value = server.Port;
                nTextBoxEncoderID.Value = server.EncoderID;
            }
        }

        public bool AllSet
        {
            get
            {
                return !string.IsNullOrWhiteSpace(nTextBoxIP.Value) && !string.IsNullOrWhiteSpace(nTextBoxName.Value) && !string.IsNullOrWhiteSpace(nTextBoxEncoderID.Value);
            }
        }

        public void SetProp()
        {
            server.Name = nTextBoxName.Value;
            server.IP = nTextBoxIP.Value;
            server.Port = (int)nUpDownPort.Value;
            server.EncoderID = nTextBoxEncoderID.Value;
        }

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> list = new List<AppObject>();
                // The getter runs twice here. After the first call has created the server, the
                // second call takes the SetProp branch and writes the same values again.
                if (Server != null)
                    list.Add(Server);
                return list;
            }
        }
    }
}
