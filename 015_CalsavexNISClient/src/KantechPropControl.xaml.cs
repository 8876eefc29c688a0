/*
 * Edits a KantechServer through a form of name, IP, login, password, tag, version and two polling
 * periods. The version combo decides which KantechServer subclass gets built. Assigning Server
 * fills the boxes and selects the combo entry that matches the object's runtime type. Reading
 * Server validates the form, then either constructs the chosen subclass or, if an object is
 * already held, writes the boxes back through SetProp. AllSet blanks bad period values while
 * SetProp replaces them with 50, so the two treat the same input differently.
 */
using System.Collections.Generic;
using System.Windows;
using Calsavex.NIS.Client.CustomValidation;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client
{
    public partial class KantechPropControl : UserControlWithValidationInfo, ISetProp
    {
        /// <summary>
        /// The held object. It is null until assigned or built, and the getter constructs a new one
        /// only while this is null.
        /// </summary>
        private KantechServer server;
        /// <summary>
        /// Tag count parsed from the tag box during construction. It falls back to 12 when the box
        /// does not parse, for example when it is empty or holds "abc".
        /// </summary>
        private int nbTag;

        #region Constantes
        /// <summary>
        /// Each version string is added to the combo in SetTexts, matched in the getter's switch
        /// and matched again in the setter's type checks. A new version must appear in all three
        /// places to be both buildable and shown again when an object is assigned.
        /// </summary>
        private const string kantech5243 = "5.02.43";
        private const string kantech6034 = "6.00.34";
        private const string kantech6151 = "6.01.51";
        private const string kantech6153 = "6.01.53";
        private const string kantech6163 = "6.01.63";
        private const string kantech6342 = "6.03.42";
        private const string kantech6354 = "6.03.54";
        private const string kantech7102 = "7.01.02";
        private const string kantech7106 = "7.10.62";
        private const string kantech7111 = "7.11.10";
        private const string kantech7130 = "7.30.48";
        #endregion Constantes

        public KantechPropControl()
        {
            InitializeComponent();

            SetTexts();
            setBinding(nTextBoxName);

            System.Console.WriteLine("KantechProp " + this.hasError.ToString());
        }

        public KantechPropControl(KantechServer server)
            : this()
        {
            this.Server = server;
        }

        public KantechPropControl(KantechServer server, List<AppObject> appObjects)
            : this(server)
        {
            nTextBoxName.validation = new AppObjectNameValidation(server.Id, appObjects);
        }

        public KantechServer Server
        {
            get
            {
                // AllSet runs first and may clear invalid period boxes as a side effect. If it
                // fails, a message is shown and null is returned.
                if (AllSet)
                {
                    // An IP rejected by validateAddressIP makes the getter return null without
                    // showing any message of its own.
                    if (!validateAddressIP(nTextBoxIP.Value)) return null;
                    if (server == null)
                    {
                        if (!int.TryParse(nTextBoxTag.Value, out nbTag))
                        {
                            nbTag = 12;
                        }

                        // The selection is compared as a string. With nothing selected, or a value
                        // matching no case, server stays null and the getter returns null without
                        // a message.
                        var centType = nComboBoxCentType.SelectedValue as string;
                        switch (centType)
                        {
                            // The 6.01.51 entry builds KantechServer6 and the 5.02.43 entry builds
                            // the base KantechServer, matching the reverse mapping in the setter.
                            case kantech6151:
                                server = new KantechServer6(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech6034:
                                server = new KantechServer6034(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech6153:
                                server = new KantechServer6153(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech6163:
                                server = new KantechServer6163(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech6342:
                                server = new KantechServer6342(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech6354:
                                server = new KantechServer6354(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech5243:
                                server = new KantechServer(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech7102:
                                server = new KantechServer7102(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech7106:
                                server = new KantechServer7106(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech7111:
                                server = new KantechServer7111(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                            case kantech7130:
                                server = new KantechServer7130(nTextBoxName.Value, nbTag, nTextBoxIP.Value, nTextBoxLogin.Value, nTextBoxPassword.Value);
                                break;
                        }
                        if (server != null)
                        {
                            // These conversions succeed here because AllSet has already emptied
                            // any unparsable or non-positive period and then required both boxes
                            // to be non-empty.
                            server.AskEventPeriod = System.Convert.ToInt32(nTextBoxEventPeriod.Value);
                            server.AskPeriod = System.Convert.ToInt32(nTextBoxStatePeriod.Value);
                        }
                    }
                    else
                    {
                        // For a held object, the subclass is kept even if the version combo
                        // changed. SetProp also does not write the tag box, so only name, IP,
                        // login, password and the periods are updated.
                        SetProp();
                    }
                    return server;
                }
                else
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                }
                return null;
            }

            set
            {
                DataContext = value;
                this.server = value;

                // Zero periods on the incoming object are replaced with 50 on the object itself
                // before the boxes are filled, so the form shows 50 rather than 0.
                if (server.AskEventPeriod == 0) server.AskEventPeriod = 50;
                if (server.AskPeriod == 0) server.AskPeriod = 50;

                nTextBoxName.Value = this.server.Name;
                nTextBoxIP.Value = this.server.IP;
                nTextBoxLogin.Value = this.server.Login;
                nTextBoxPassword.Value = this.server.DecryptedPassword;
                nTextBoxTag.Value = this.server.Tag.ToString();
                nTextBoxStatePeriod.Value = this.server.AskPeriod.ToString();
                nTextBoxEventPeriod.Value = this.server.AskEventPeriod.ToString();
                // The type checks run top to bottom and the first matching type wins. Any non-null
                // server that matches none of them selects 5.02.43.
                if (server is KantechServer6)
                {
                    nComboBoxCentType.SelectedValue = kantech6151;
                }
                else if (server is KantechServer6034)
                {
                    nComboBoxCentType.SelectedValue = kantech6034;
                }
                else if (server is KantechServer6153)
                {
                    nComboBoxCentType.SelectedValue = kantech6153;
                }
                else if (server is KantechServer6163)
                {
                    nComboBoxCentType.SelectedValue = kantech6163;
                }
                else if (server is KantechServer6342)
                {
                    nComboBoxCentType.SelectedValue = kantech6342;
                }
                else if (server is KantechServer6354)
                {
                    nComboBoxCentType.SelectedValue = kantech6354;
                }
                else if (server is KantechServer7102)
                {
                    nComboBoxCentType.SelectedValue = kantech7102;
                }
                else if (server is KantechServer7106)
                {
                    nComboBoxCentType.SelectedValue = kantech7106;
                }
                else if (server is KantechServer7111)
                {
                    nComboBoxCentType.SelectedValue = kantech7111;
                }
                else if (server is KantechServer7130)
                {
                    nComboBoxCentType.SelectedValue = kantech7130;
                }
                else if (server != null)
                {
                    nComboBoxCentType.SelectedValue = kantech5243;
                }
            }
        }

        /// <summary>
        /// Sets the localized titles and fills the version combo. The constructor calls this before
        /// any server is assigned, so the setter can select an item that already exists.
        /// </summary>
        private void SetTexts()
        {
            nTextBoxName.Title = Translation.dictionary.Instance["Name"];
            nTextBoxIP.Title = Translation.dictionary.Instance["IP"];
            nTextBoxLogin.Title = Translation.dictionary.Instance["Login"];
            nTextBoxPassword.Title = Translation.dictionary.Instance["Password"];
            nTextBoxTag.Title = Translation.dictionary.Instance["Tag"];
            nComboBoxCentType.Title = Translation.dictionary.Instance["Version"];
            nTextBoxEventPeriod.Title = Translation.dictionary.Instance["AskEventPeriod"];
            nTextBoxStatePeriod.Title = Translation.dictionary.Instance["AskStatePeriod"];

            nComboBoxCentType.Items.Add(kantech5243);
            nComboBoxCentType.Items.Add(kantech6034);
            nComboBoxCentType.Items.Add(kantech6151);
            nComboBoxCentType.Items.Add(kantech6153);
            nComboBoxCentType.Items.Add(kantech6163);
            nComboBoxCentType.Items.Add(kantech6342);
            nComboBoxCentType.Items.Add(kantech6354);
            nComboBoxCentType.Items.Add(kantech7102);
            nComboBoxCentType.Items.Add(kantech7106);
            nComboBoxCentType.Items.Add(kantech7111);
            nComboBoxCentType.Items.Add(kantech7130);

        }

        /// <summary>
        /// This is not a pure check. Each period box holding a non-integer or a value of 0 or less
        /// is cleared, which then makes it fail the emptiness test; for example, "-5" becomes ""
        /// and AllSet returns false. The password and tag are not required.
        /// </summary>
        public bool AllSet
        {
            get
            {
                int period = 0;
                int event_period = 0;
                if (int.TryParse(nTextBoxStatePeriod.Value, out period))
                {
                    if (period <= 0)
                        nTextBoxStatePeriod.Value = "";
                }
                else {
                    nTextBoxStatePeriod.Value = "";
                }
                if (int.TryParse(nTextBoxEventPeriod.Value, out event_period))
                {
                    if (event_period <= 0)
                        nTextBoxEventPeriod.Value = "";
                }
                else {
                    nTextBoxEventPeriod.Value = "";
                }
                return !string.IsNullOrWhiteSpace(nTextBoxIP.Value)
                    && !string.IsNullOrWhiteSpace(nTextBoxLogin.Value)
                    && !string.IsNullOrWhiteSpace(nTextBoxName.Value)
                    && !string.IsNullOrWhiteSpace(nTextBoxStatePeriod.Value)
                    && !string.IsNullOrWhiteSpace(nTextBoxEventPeriod.Value);
            }
        }

        /// <summary>
        /// Needs a held server. Unlike AllSet, bad periods are replaced with 50 rather than
        /// cleared, so "abc" or "0" become "50". Valid values are rewritten in plain form, so "007"
        /// becomes "7". After this normalization, the final conversions cannot fail.
        /// </summary>
        public void SetProp()
        {
            server.Name = nTextBoxName.Value;
            server.IP = nTextBoxIP.Value;
            server.Login = nTextBoxLogin.Value;
            server.DecryptedPassword = nTextBoxPassword.Value;
            int period = 0;
            int event_period = 0;

            if (int.TryParse(nTextBoxStatePeriod.Value, out period))
            {
                if (period <= 0)
                    nTextBoxStatePeriod.Value = "50";
                else
                    nTextBoxStatePeriod.Value = period.ToString();
            }
            else {
                nTextBoxStatePeriod.Value = "50";
            }
            if (int.TryParse(nTextBoxEventPeriod.Value, out event_period))
            {
                if (event_period <= 0)
                    nTextBoxEventPeriod.Value = "50";
                else
                    nTextBoxEventPeriod.Value = event_period.ToString();
            }
            else {
                nTextBoxEventPeriod.Value = "50";
            }
            server.AskEventPeriod = System.Convert.ToInt32(nTextBoxEventPeriod.Value);
            server.AskPeriod = System.Convert.ToInt32(nTextBoxStatePeriod.Value);
        }
    }
}
