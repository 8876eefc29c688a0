/*
 * Edits a Junson server, whose only field is its name. The Server getter requires a non-blank
 * name. On the first read it builds a new JunsonServer; after that it copies the name into the
 * existing one through SetProp. Otherwise it shows "Set all fields" and returns null. The
 * two-argument constructor adds name validation against the given app objects, using the server's
 * Id.
 */
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class JunsonPropControl : UserControlWithValidationInfo, ISetProp
    {
        /// <summary>
        /// Null until assigned; the getter builds a new server or updates this one depending on it.
        /// </summary>
        JunsonServer server = null;
        public JunsonPropControl()
        {
            InitializeComponent();
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            setBinding(nTextBoxName);
        }

        public JunsonPropControl(JunsonServer server) : this()
        {
            this.Server = server;
        }
        /// <summary>
        /// Chains through the one-argument constructor, so the form is filled before validation is
        /// attached. The server must not be null because its Id is read.
        /// </summary>
        public JunsonPropControl(JunsonServer server , List<AppObject> appObjects) : this(server)
        {
            nTextBoxName.validation = new AppObjectNameValidation(server.Id, appObjects);
        }

        public JunsonServer Server
        {
            get
            {
                if (AllSet)
                {
                    if (server == null)
                    {
                        server = new JunsonServer(this.nTextBoxName.Value);
                    }
                    else
                    {
                        SetProp();
                    }
                    return server;

                }

                MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], System.Windows.MessageBoxButton.OK);

                return null;
            }
            // The value must not be null, since its Name is read right after.
            set
            {
                this.DataContext = value;
                server = value;
                nTextBoxName.Value = server.Name;
            }
        }



        public bool AllSet
        {
            get
            {
                return !(string.IsNullOrWhiteSpace(nTextBoxName.Value) );
            }
        }

        /// <summary>
        /// Needs server to be set already. The getter calls it only on its non-null branch.
        /// </summary>
        public void SetProp()
        {
            server.Name = nTextBoxName.Value;
        }
    }
}
