/*
 * Edits the client settings kept in the ClientSide singleton. The constructor translates the
 * labels, fills the two voice combo boxes, copies the stored values into the controls with
 * SetValues, and then selects the stored voices. FillCombobox must run before SelectValue, because
 * SelectValue picks entries by fixed index. Edits stay in the controls, or in encodedPass and
 * encryptionBase, until buttonOk_Click writes them back and calls Save. Choosing the Audio alert
 * voice links the combo box to a file picker, and a loaded file is copied into an Audio folder
 * under the application base directory.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.ClientSide.Audio;
using Calsavex.NIS.Common.Encryption;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for ConfigClientSettings.xaml
    /// </summary>
    public partial class ConfigClientSettings : ToolWindowBase
    {
        /// <summary>
        /// Set only by the overload constructor. It controls both whether the encryption button is
        /// visible and whether buttonOk_Click applies encryptionBase.
        /// </summary>
        private bool canChangeEncryption = false;
        /// <summary>
        /// Chains to the parameterless constructor first, so InitializeComponent has created the
        /// buttons before their visibility is changed.
        /// </summary>
        public ConfigClientSettings(bool canEncryptionChange) : this()
        {
            canChangeEncryption = canEncryptionChange;
            if (canChangeEncryption)
            {
                btnChangeEncryption.Visibility = Visibility.Visible;
                encryptionSeperator.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Holds the hash produced in btnChangePass_Click. While it stays empty, OK leaves the
        /// stored password as it is.
        /// </summary>
        string encodedPass = string.Empty;
        public ConfigClientSettings()
        {
            InitializeComponent();
            Title = Translation.dictionary.Instance["Client settings"];

            DataContext = ClientSide.Instance;

            nUpDownVisualElementSize.Title = Translation.dictionary.Instance["Default elements size"];
            nTextBoxServerIP.Title = Translation.dictionary.Instance["Server IP"];
            nUpDownPort.Title = Translation.dictionary.Instance["Communication port"];
            nTextBoxUser.Title = Translation.dictionary.Instance["Login"];
            buttonCancel.Content = Translation.dictionary.Instance["Cancel"];
            buttonOk.Content = Translation.dictionary.Instance["OK"];
            nComboBoxAlertVoice.Title = Translation.dictionary.Instance["Alert voice"];
            nComboBoxMessageVoice.Title = Translation.dictionary.Instance["Message voice"];
            nUpDownMaxLogLimit.Title = Translation.dictionary.Instance["Logs limit"];
            nUpDownMaxZoom.Title = Translation.dictionary.Instance["MaxZoom"];
            nUpDownRenderFactor.Title = Translation.dictionary.Instance["RenderFactor"];

            btnChangePass.Title = Translation.dictionary.Instance["Password"];
            btnChangePass.BtnContent = Translation.dictionary.Instance["Set"];
            btnChangeEncryption.Title = Translation.dictionary.Instance["Encryption"];
            btnChangeEncryption.BtnContent = Translation.dictionary.Instance["Set"];
            VoiceSpeedText.Text = Translation.dictionary.Instance["Set playback speed"];
            
            ScreenshotText.Text = Translation.dictionary.Instance["SetScreenshotPath"];
            buttonBlinkingEnabledText.Content = Translation.dictionary.Instance["IsButtonBlinkingEnabled"];
            buttonBlinkingColorPickerText.Content = Translation.dictionary.Instance["ChooseColorForBlinking"];
            btnDefaultScreenshotPath.Content = Translation.dictionary.Instance["Set default screenshots path"];

            tbAlertFileSelect.Text = Translation.Texts.AlertVoice + "(" + Translation.dictionary.Instance["File"] + ")";

            // Only the alert combo gets the Gong and Audio entries. This is why indexes 1 and 2
            // stand for Gong and Audio only in that combo; the message combo holds None followed
            // by the speech voices.
            FillCombobox(nComboBoxAlertVoice,true);
            FillCombobox(nComboBoxMessageVoice, false);
            // These bounds must be set before SetValues, which checks the stored element size
            // against them.
            nUpDownVisualElementSize.Min = 1;
            nUpDownVisualElementSize.Max = ClientSide.MaxVisualElementSize;
            SetValues();

            AlertFileSelect.OnFileLoaded += OnAlertFileLoaded;
            // The file picker is passed only for the alert combo, so SelectValue enables it only
            // when the stored alert voice is Audio.
            SelectValue(nComboBoxAlertVoice, ClientSide.Instance.AlertVoice, AlertFileSelect);
            SelectValue(nComboBoxMessageVoice, ClientSide.Instance.MessageVoice);

            // A stored Audio alert whose file is missing from the Audio folder makes the combo
            // fall back to the Gong entry, and the current ClientSide state is then saved.
            if (ClientSide.Instance.AlertVoice != null && ClientSide.Instance.AlertVoice.VoiceType == Voice.Audio && !File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + ClientSide.Instance.AlertVoice.VoiceFileName))
            {
                SelectValue(nComboBoxAlertVoice, new VoiceSetting { VoiceType = Voice.Gong }, AlertFileSelect);
                ClientSide.Instance.Save();
            }
        }

        /// <summary>
        /// Runs when the picker loads a file, and only while the selected alert entry is Audio and
        /// the chosen file exists. The file is buffered into the entry's setting, its name is
        /// recorded, and a copy is written under the base directory's Audio folder.
        /// </summary>
        private void OnAlertFileLoaded(object sender, EventArgs e)
        {
            VoiceSetting setting = (nComboBoxAlertVoice.SelectedValue as Tuple<VoiceSetting, string>).Item1;
            if (setting != null && setting.VoiceType == Voice.Audio && File.Exists(AlertFileSelect.SelectedFullFileName))
            {
                
                setting.File = new TransferedFile();
                setting.File.BufferFromFile(AlertFileSelect.SelectedFullFileName);
                AlertFileSelect.Text = AlertFileSelect.SelectedFileName;
                setting.VoiceFileName = AlertFileSelect.SelectedFileName;
                // The folder is created on first use so the save below has a target directory.
                if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Audio\\"))
                {
                    Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Audio\\");
                }
                string path = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + AlertFileSelect.SelectedFileName;
                // A file with the same name is deleted first, so the new copy replaces it.
                if(File.Exists(path))
                {
                    File.Delete(path);
                }
                // Only a non-empty buffer is written; an empty source file leaves no copy behind.
                if ((setting.File != null) && (setting.File.FileLength > 0))
                {
                    setting.File.SaveAudioFileOnClient(path);
                }
            }
        }

        /// <summary>
        /// The only check is that the server IP field is not null, empty or whitespace. Each read
        /// of this property while the field is blank shows a message window and returns false.
        /// </summary>
        public bool ConnectionIntegrityIsOk
        {
            get
            {
                bool result = false;
                if (string.IsNullOrWhiteSpace(nTextBoxServerIP.Value))
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Write name"]);
                    result = false;
                }
                else
                    return true;
                return result;
            }
        }

        /// <summary>
        /// Nothing is written back unless the check passes; in that case the window stays open for
        /// correction.
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            if (ConnectionIntegrityIsOk)
            {
                ClientSide.Instance.sServerIP = nTextBoxServerIP.Value;
                ClientSide.Instance.ConfigurationPort = (ushort)nUpDownPort.Value;
                ClientSide.Instance.AutoLogin = checkBoxAutoLogin.IsChecked.Value;
                ClientSide.Instance.UserName = nTextBoxUser.Value;

                // The password changes only if one was set in this session; otherwise the stored
                // hash is kept.
                if (!string.IsNullOrWhiteSpace(encodedPass))
                    ClientSide.Instance.Password = encodedPass;

                ClientSide.Instance.MessageVoice = (nComboBoxMessageVoice.SelectedValue as Tuple<VoiceSetting, string>).Item1;
                ClientSide.Instance.AlertVoice = (nComboBoxAlertVoice.SelectedValue as Tuple<VoiceSetting, string>).Item1;
                // An Audio alert with a chosen file keeps that file name and resets VoiceFileId to
                // -1. Any other case clears the name and the buffered file and also sets the id to
                // -1.
                if (ClientSide.Instance.AlertVoice.VoiceType == Voice.Audio && !string.IsNullOrEmpty(AlertFileSelect.SelectedFileName))
                {
                    ClientSide.Instance.AlertVoice.VoiceFileName = AlertFileSelect.SelectedFileName;
                    string path = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + AlertFileSelect.SelectedFileName;
                    ClientSide.Instance.AlertVoice.VoiceFileId = -1;

                }
                else
                {
                    ClientSide.Instance.AlertVoice.VoiceFileName = "";
                    ClientSide.Instance.AlertVoice.VoiceFileId = -1;
                    ClientSide.Instance.AlertVoice.File = null;

                }
                // The slider range of -7 to 7 is set in SetValues, so RateVoice always falls
                // within it.
                ClientSide.Instance.RateVoice = (int)VoiceSpeedSlider.Value;
                ClientSide.Instance._maxLogLimit = (int)nUpDownMaxLogLimit.Value;
                ClientSide.Instance.MaxZoom = (byte)nUpDownMaxZoom.Value;
                ClientSide.Instance.RenderFactor = (byte)nUpDownRenderFactor.Value;
                ClientSide.Instance.DisableMonitorsPreview = checkBoxDisableMonitorsPreview.IsChecked.Value;
                ClientSide.Instance.WhereToSaveScreenshots = ScreenshotPath.Text;
                ClientSide.Instance.isButtonBlinkingEnabled = checkboxButtonBlinkingEnabled.IsChecked.Value;
                // The blinking color is stored as three separate integer channels taken from the
                // red, green and blue boxes.
                ClientSide.Instance.RedButtonBlinkingColor = Convert.ToInt32(redTextBox.Value);
                ClientSide.Instance.GreenButtonBlinkingColor = Convert.ToInt32(greenTextBox.Value);
                ClientSide.Instance.BlueButtonBlinkingColor = Convert.ToInt32(blueTextBox.Value);
                ClientSide.Instance.VisualElementSize = nUpDownVisualElementSize.Value;

                // Encryption is applied only when this window was opened with permission and the
                // encryption dialog returned settings.
                if (canChangeEncryption && encryptionBase != null)
                {
                    EncryptionSettings.Instance.encryption = encryptionBase;
                    // The new settings are assigned and saved first, and only then passed to
                    // changeEncryption.
                    EncryptionSettings.Instance.Save();
                    EncryptionSettings.Instance.changeEncryption(encryptionBase);

                }

                // ClientSide is saved after every field has been assigned, and the window closes
                // only after that save.
                ClientSide.Instance.Save();
                DoClose();
            }
        }

        /// <summary>
        /// Checking auto login enables editing of the user name and the password.
        /// </summary>
        private void checkBoxAutoLogin_Checked(object sender, RoutedEventArgs e)
        {
            nTextBoxUser.IsEnabled = true;
            btnChangePass.IsEnabled = true;
        }

        /// <summary>
        /// Unchecking auto login disables the same two controls again; the values they hold are
        /// still saved on OK.
        /// </summary>
        private void checkBoxAutoLogin_Unchecked(object sender, RoutedEventArgs e)
        {
            nTextBoxUser.IsEnabled = false;
            btnChangePass.IsEnabled = false;
        }

        private void btnChangePass_Click(object sender, RoutedEventArgs e)
        {
            string password = string.Empty;
            // Only a confirmed input is used. The password is hashed immediately and the plain
            // text is not kept in a field.
            if (InputPassword.ShowInput(Translation.dictionary.Instance["Password"], ref password))
            {
                encodedPass = N_MD5.EncodePassword(password);
            }
        }

        /// <summary>
        /// Copies the ClientSide values into the controls. A stored element size outside Min..Max
        /// is replaced by 64; for example, a stored 0 is below Min 1, so the control shows 64.
        /// </summary>
        private void SetValues()
        {
            nTextBoxServerIP.Value = ClientSide.Instance.sServerIP;
            nUpDownPort.Value = ClientSide.Instance.ConfigurationPort;
            checkBoxAutoLogin.IsChecked = ClientSide.Instance.AutoLogin;
            nTextBoxUser.Value = ClientSide.Instance.UserName;
            nUpDownMaxLogLimit.Value = ClientSide.Instance._maxLogLimit;
            nUpDownMaxZoom.Value = ClientSide.Instance.MaxZoom;
            nUpDownRenderFactor.Value = ClientSide.Instance.RenderFactor;
            checkBoxDisableMonitorsPreview.IsChecked = ClientSide.Instance.DisableMonitorsPreview;
            VoiceSpeedSlider.Minimum = -7;
            VoiceSpeedSlider.Maximum = 7;
            VoiceSpeedSlider.Value = ClientSide.Instance.RateVoice;
            if (ClientSide.Instance.VisualElementSize < nUpDownVisualElementSize.Min || ClientSide.Instance.VisualElementSize > nUpDownVisualElementSize.Max)
            {
                nUpDownVisualElementSize.Value = 64;
            }
            else
            {
                nUpDownVisualElementSize.Value = ClientSide.Instance.VisualElementSize;
            }
            ScreenshotPath.Text = ClientSide.Instance.WhereToSaveScreenshots;
            checkboxButtonBlinkingEnabled.IsChecked = ClientSide.Instance.isButtonBlinkingEnabled;
            redTextBox.Value = ClientSide.Instance.RedButtonBlinkingColor;
            greenTextBox.Value = ClientSide.Instance.GreenButtonBlinkingColor;
            blueTextBox.Value = ClientSide.Instance.BlueButtonBlinkingColor;
            // The stored file name is shown only when the alert voice is Audio.
            if (ClientSide.Instance.AlertVoice != null && ClientSide.Instance.AlertVoice.VoiceType == Voice.Audio)
            {
                AlertFileSelect.SelectedFileName = ClientSide.Instance.AlertVoice.VoiceFileName;
                AlertFileSelect.Text = ClientSide.Instance.AlertVoice.VoiceFileName;
            }
        }

        /// <summary>
        /// Napunjanje sa opcijama.
        /// </summary>
        /// <param name="nComboBox"></param>
        /// <param name="useGong"></param>
        private static void FillCombobox(NComboBox nComboBox, bool useGong)
        {
            // Index 0 is always None. In the alert combo, index 1 is Gong and index 2 is Audio,
            // and the installed speech voices follow.
            VoiceSetting voiceSetting = new VoiceSetting { VoiceType = Voice.None };
            nComboBox.Items.Add(new Tuple<VoiceSetting, string>(voiceSetting, Translation.dictionary.Instance[Voice.None.ToString()]));

            if (useGong)
            {
                VoiceSetting voiceSetting1 = new VoiceSetting { VoiceType = Common.Voice.Gong };
                nComboBox.Items.Add(new Tuple<VoiceSetting, string>(voiceSetting1, Translation.dictionary.Instance[Voice.Gong.ToString()]));                
                VoiceSetting voiceSetting2 = new VoiceSetting { VoiceType = Common.Voice.Audio };                
                nComboBox.Items.Add(new Tuple<VoiceSetting, string>(voiceSetting2, Translation.dictionary.Instance[Voice.Audio.ToString()]));
            }

            // Each installed voice's Description serves both as its VoiceValue and as its display
            // text, and SelectValue matches on that text.
            foreach (var voice in SpeechReader.Instance.InstalledVoices)
            {

                string voiceValue = voice.VoiceInfo.Description;
                VoiceSetting voiceSetting3 = new VoiceSetting { VoiceType = Voice.Speech, VoiceValue = voiceValue };
                nComboBox.Items.Add(new Tuple<VoiceSetting, string>(voiceSetting3, voiceValue));
            }



        }

        /// <summary>
        /// Maps a VoiceSetting to a combo index. The picker is disabled first and is enabled again
        /// only for Audio. Any setting that matches no entry falls back to index 0; for example, a
        /// speech voice that is no longer installed selects None.
        /// </summary>
        private void SelectValue(NComboBox nCombobox, VoiceSetting valueToSelect, FileSelect fs=null)
        {
            bool selected = false;
            if (fs != null)
                fs.IsEnabled = false;
            if (valueToSelect == null || valueToSelect.VoiceType == Voice.None)
            {
                nCombobox.SelectedIndex = 0;
                selected = true;
            }

            else if (valueToSelect.VoiceType == Common.Voice.Gong)
            {
                // Index 1 is Gong only in a combo filled with useGong set to true.
                nCombobox.SelectedIndex = 1;
                selected = true;
            }
            else if (valueToSelect.VoiceType == Common.Voice.Audio)
            {
                nCombobox.SelectedIndex = 2;
                selected = true;
                if (fs != null)
                    fs.IsEnabled = true;
            }
            else if (valueToSelect.VoiceType == Voice.Speech)
            {
                // The loop does not stop at the first match, so if two voices share a Description,
                // the later one is selected.
                for (int i = 0; i < nCombobox.Items.Count; i++)
                {
                    if ((nCombobox.Items[i] as Tuple<VoiceSetting, string>).Item2 == valueToSelect.VoiceValue)
                    {
                        nCombobox.SelectedIndex = i;
                        selected = true;
                    }
                }
            }

            if (!selected)
                nCombobox.SelectedIndex = 0;
        }

        /// <summary>
        /// Stays null until the encryption dialog returns settings; a null value leaves encryption
        /// unchanged on OK.
        /// </summary>
        private EncryptionBase encryptionBase { get; set; }
        private void btnChangeEncryption_Click(object sender, RoutedEventArgs e)
        {
            // The dialog opens with the current encryption. Its result is held here and is applied
            // only if OK is clicked.
            var actual = EncryptionSettings.Instance.actualEncryption;
            var configEncryption = new ConfigEncryption(false, actual);
            Calsavex.NIS.Client.Show.DialogWindow(configEncryption);
            encryptionBase = configEncryption.GetEncryptionSettings();
        }

        private void btnDefaultScreenshotPath_Click(object sender, RoutedEventArgs e)
        {
            // Resets the field to the base screenshots path; the change is stored only on OK.
            ScreenshotPath.Text = ClientSide.Instance.ScreenshotsBasePath;
        }

        // Regex that matches disallowed text
        private static bool IsTextAllowed(string text)
        {
            // The pattern matches any run of characters other than digits, '.' and '-'. Text is
            // allowed when there is no match: "12.5" passes, "12a" fails, and an empty string
            // passes.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9.-]+"); 
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// A paste is cancelled if it is not string data, or if the string contains any disallowed
        /// character.
        /// </summary>
        private void redTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Handle Pasting
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                if (!IsTextAllowed(text))
                {
                    e.CancelCommand();
                    return;
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        

        /// <summary>
        /// Choosing Audio enables the picker and keeps the loaded file. Any other choice disables
        /// the picker and clears the File and VoiceFileName of the newly selected entry's setting,
        /// along with the picker's text and file name.
        /// </summary>
        private void nComboBoxAlertVoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Tuple<VoiceSetting, string> currentItem = nComboBoxAlertVoice.SelectedItem as Tuple<VoiceSetting, string>;
            if (currentItem != null)
            {
                if (currentItem.Item1.VoiceType == Voice.Audio)
                {
                    AlertFileSelect.IsEnabled = true;
                    return;
                }
                AlertFileSelect.IsEnabled = false;
                currentItem.Item1.File = null;
                currentItem.Item1.VoiceFileName = "";
                AlertFileSelect.Text = "";
                AlertFileSelect.SelectedFileName = "";
            }
        }
    }
}
