/*
 * Edits server-wide settings in a configuration window: language, communication port, and the
 * reports and backups paths, plus dialogs for encryption and the license. UpdateFields pulls each
 * current value from the server through MessagesSender and fills the controls; it runs from the
 * constructor and again in OnRefresh. OnSave reads the controls back into a ServerSettingsPacket
 * and sends it. When the server reports a port change, it also stores the new port in the client's
 * own configuration. The folder-browse buttons on the path fields are shown only when IsLocalhost
 * holds.
 */
using System.Windows;
using System.Windows.Input;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Client.ConfigControls;
using Calsavex.NIS.Common;
using Utilities.Multilanguage;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.ClientSide;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Представляет визуальный компонент для редактирования настроек сервера
    /// </summary>
    public partial class ConfigServerSettings : CfgControl
    {
        #region Конструкторы
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ConfigServerSettings"/>
        /// </summary>
        public ConfigServerSettings()
        {
            InitializeComponent();

            #region Заполняем текстовые значения

            nUpDownPort.Title = dictionary.Instance["Communication port"];

            nComboBoxSelectLanguage.Title = dictionary.Instance["Language"];

            btnChangeEncryption.Title = dictionary.Instance["Encryption"];
            btnChangeEncryption.BtnContent = dictionary.Instance["Set"];

            textBlockBackup_Title.Content = dictionary.Instance["BackupsPath"];
            textBlockReport_Title.Content = dictionary.Instance["ReportsPath"];

            btnLicense.Title = dictionary.Instance["License:"];
            btnLicense.BtnContent = dictionary.Instance["Set"];

            #endregion

            // Titles are set first, then UpdateFields fills the values, so building the control
            // already makes four server requests.
            UpdateFields();
        }
        #endregion Конструкторы

        #region Свойства
        public bool IsLocalhost
            => ClientSide.Instance.sServerIP == "127.0.0.1" || ClientSide.Instance.sServerIP == "localhost";


        /// <summary>
        /// Star weight for the path label column; read together with DefaultPathWidth, the ratio
        /// between the two is 150:40 on localhost and 170:1 for a remote server.
        /// </summary>
        public GridLength PathLabelWidth
        {
            get
            {
                if (IsLocalhost == true)
                {
                    return new GridLength(150, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(170, GridUnitType.Star);
                }
            }
        }
        public GridLength DefaultPathWidth
        {
            get
            {
                if (IsLocalhost == true)
                {
                    return new GridLength(40, GridUnitType.Star);
                }
                else
                {
                    return new GridLength(1, GridUnitType.Star);
                }
            }
        }
        #endregion

        #region Переопределение методов
        private void UpdateFields()
        {
            #region Задаем доступные языки
            GetLang();
            #endregion

            #region Задаем порт подключения
            GetPort();
            #endregion

            #region Вызываем команду получения пути настроек с сервера
            GetReportsPath();

            GetBackupsPath();
            #endregion


            // Browse buttons are visible only for a local server and collapsed otherwise, and this
            // is re-applied on every refresh.
            if (IsLocalhost == true)
            {
                ReportPath.ButtonPathVisibility = Visibility.Visible;
                BackupPath.ButtonPathVisibility = Visibility.Visible;
            }
            else
            {
                ReportPath.ButtonPathVisibility = Visibility.Collapsed;
                BackupPath.ButtonPathVisibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region Реализация интерфейса
        /// <summary>
        /// возвращает где правильно ли мы в сервер провернулись
        /// </summary>
        public bool ConnectionIntegrityIsOk => true;
        #endregion Реализация интерфейса

        #region Реализация абстрактных методов базового класса
        public override string WindowName
        {
            get { return dictionary.Instance["Server settings"]; }
        }

        public override Size WindowSize
        {
            get { return new Size(380, 380); }
        }

        /// <summary>
        /// Refresh is among the host window's buttons; OnRefresh below re-reads every field from
        /// the server and overwrites unsaved edits.
        /// </summary>
        public override EnumButtons WindowButtons
        {
            get { return EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Refresh; }
        }

        #endregion Реализация абстрактных методов базового класса
        #region Дополнительные методы
        /// <summary>
        /// Получить выбранный язык на сервере
        /// </summary>
        private void GetLang()
        {
            // Clearing first keeps a refresh from adding the languages a second time.
            nComboBoxSelectLanguage.Items.Clear();
            foreach (string language in Languages.Translations)
            {
                nComboBoxSelectLanguage.Items.Add(language);
            }

            // The server returns a language name; Languages.GetTranslation turns it into the
            // display string that NComboBox.SelectItem looks for among the items added above.
            NComboBox.SelectItem(nComboBoxSelectLanguage, Languages.GetTranslation(MessagesSender.Instance.GetSelectedLanguageName()));

        }
        /// <summary>
        /// Получить используемый порт сервера
        /// Задаем полученный порт в поля тстбокса
        /// </summary>
        private void GetPort()
        {
            var port = MessagesSender.Instance.GetServerComunicationPort();
            nUpDownPort.Value = port;
        }
        private void GetReportsPath()
        {
            var path = MessagesSender.Instance.GetReportsPath();
            ReportPath.Text = path;
        }
        private void GetBackupsPath()
        {
            var path = MessagesSender.Instance.GetBackupsPath();
            BackupPath.Text = path;
        }
        private void buttonChangeEncryption_Click(object sender, RoutedEventArgs e)
        {
            var encrypt = MessagesSender.Instance.GetEncryptionSetting();
            Client.Show.DialogWindow(new ConfigEncryption(true, encrypt));
        }

        #endregion Дополнительные методы

        /// <summary>
        /// Reads the current encryption setting from the server and opens ConfigEncryption with it
        /// in a dialog window.
        /// </summary>
        private void btnChangeEncryption_Click(object sender, RoutedEventArgs e)
        {
            var encrypt = MessagesSender.Instance.GetEncryptionSetting();
            Client.Show.DialogWindow(new ConfigEncryption(true, encrypt));
        }
        private ServerSettingsPacket ObtainServerSettingsPacket()
        {
            #region Генерация пакета с объектом для отправки
            // SelectedValue holds one of the display strings from Languages.Translations; GetEnum
            // maps it back to the language value sent to the server.
            var selectedLanguage = Languages.GetEnum((string)nComboBoxSelectLanguage.SelectedValue);

            // The numeric box value is cast to ushort for the packet's Port field.
            ushort port = (ushort)nUpDownPort.Value;

            string reportsPath = ReportPath.Text;
            string backupPath = BackupPath.Text;
            return new ServerSettingsPacket()
            {
                LanguageName = selectedLanguage,
                Port = port,
                ReportsPath = reportsPath,
                BackupPath = backupPath
            };
            #endregion
        }
        internal override void OnRefresh()
        {
            UpdateFields();
        }

        internal override void OnSave()
        {
            // ConnectionIntegrityIsOk returns true, so the request is sent on every save.
            if (ConnectionIntegrityIsOk == true)
            {
                #region Обращаемся к серверу с запросом на замену настроек
                ServerConfigurationChange serverConfigurationChange = MessagesSender.Instance.setServerSettings(ObtainServerSettingsPacket());

                // The reply is a flag set, and masking with Port tests that single bit; for
                // example, a reply of Port combined with another flag still passes.
                if ((serverConfigurationChange & ServerConfigurationChange.Port) == ServerConfigurationChange.Port)
                {
                    // The client's saved port is taken from the control rather than from the
                    // server reply, and is persisted with Save.
                    ClientSide.Instance.ConfigurationPort = (ushort)nUpDownPort.Value;
                    ClientSide.Instance.Save();
                }
                #endregion
            }
        }

        private void PreviewServerFolder(object sender, MouseButtonEventArgs e)
        {
            // The server folder browser opens at the current reports path, and its result is read
            // as soon as ControlInWindow returns.
            ServerDirectory serverDirs = new ServerDirectory(ReportPath.Text);
            Client.Show.ControlInWindow(serverDirs);

            // The reports path changes only on OK with a non-empty choice; cancelling or choosing
            // nothing keeps the old text.
            if (serverDirs.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(serverDirs.ChoosePath))
                {
                    ReportPath.Text = serverDirs.ChoosePath;
                }
            }
        }

        private void btnDefaultReportPath_Click(object sender, RoutedEventArgs e)
        {
            // Asks the server for its default path. The value is only placed in the box and
            // reaches the server on OnSave.
            ReportPath.Text = MessagesSender.Instance.GetDefaultReportsPath();
        }

        private void btnDefaultBackupPath_Click(object sender, RoutedEventArgs e)
        {
            BackupPath.Text = MessagesSender.Instance.GetDefaultBackupsPath();
        }
        private void btnLicense_Click(object sender, RoutedEventArgs e)
        {
            // Opens ConfigLicenseFromFile in a dialog window; nothing here reads its result.
            Client.Show.DialogWindow(new ConfigLicenseFromFile(true));
        }
    }
}
