/*
 * Shows server diagnostics: connected operators, server addresses, kernel version, CPU, RAM,
 * license options, key limits and SNMP listener bindings. Loading the control and pressing Refresh
 * both start a background thread. That thread resets the view to placeholder text, makes three
 * blocking requests through MessagesSender, then posts the results to the UI thread. The three
 * result fields are written by that thread and read both in the posted lambdas and in SetText. On
 * any exception the view is reset to placeholders and the error is logged.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Логика взаимодействия для DiagnosticWindow.xaml
    /// </summary>
    public partial class DiagnosticWindow : CfgControl
    {
        /// <summary>
        /// Last results from the server; null until the first load assigns them.
        /// </summary>
        List<ConnectedUser> connectedUsers = null;
        List<SNMPListenerBindingShortDetails> snmpBindings = null;
        Common.Comunication.ServerInfo serverInfo = null;

        /// <summary>
        /// Only the most recently started loader thread is kept; InitThread replaces it without
        /// waiting for an earlier one.
        /// </summary>
        Thread initThread;

        public override string WindowName => Translation.dictionary.Instance["Diagnostic window"];

        public override Size WindowSize => new Size(390, 700);

        public override EnumButtons WindowButtons => EnumButtons.Ok | EnumButtons.Refresh;

        public DiagnosticWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on the worker thread, so every control update is posted through
        /// Tools.DispatcherBeginInvoke instead of touching the controls directly.
        /// </summary>
        void InitNew()
        {
            try
            {
                // Queued before the blocking calls so the progress bar and "NoData" placeholders
                // appear while the requests run.
                Tools.DispatcherBeginInvoke(() => { setDefaultData(); });

                // Three sequential blocking requests; if one throws, the remaining ones and all
                // later updates are skipped and control jumps to the catch block.
                connectedUsers = MessagesSender.Instance.GetConnectedUsers();
                serverInfo = MessagesSender.Instance.GetServerInfo();
                snmpBindings = MessagesSender.Instance.GetSNMPBindings();

                Tools.DispatcherBeginInvoke(() =>
                {
                    dataGridConUsers.Visibility = Visibility.Visible;
                    dataGridConUsers.ItemsSource = connectedUsers;
                    // Items.Refresh makes the grid rebuild its rows from the assigned list.
                    dataGridConUsers.Items.Refresh();
                    lblConnectedUsers.Content = $"{Translation.Texts.ConnectedOperators} ({connectedUsers.Count}):";
                });

                if (serverInfo != null)
                {
                    // The license and key texts are built on the worker thread, so the posted
                    // lambda only assigns ready strings.
                    var keyPolicy = serverInfo.keyPolicy;
                    var licenseInfo = displayLicenseInfo(serverInfo.keyPolicy.licenseSetting.LicenseOptions);
                    var keyInfo = keyPolicy.DisplayKeyInfo();
                    Tools.DispatcherBeginInvoke(() =>
                    {
                        // Each server address goes on its own line.
                        lblAdressIP.Text = string.Join("\n", serverInfo.AdressesIP);
                        lblNumberVersion.Text = serverInfo.KernelVersion;

                        RBLicenseOption.Selection.Text = licenseInfo;

                        lblCPU.Text = serverInfo.CPU;
                        liblRAM.Text = serverInfo.RAM;

                        lblVersion.Text = keyInfo;
                        nLableMaxClients.Text = keyPolicy.ClientsNumber.ToString();
                        nLableMaxDevice.Text = keyPolicy.ElementsNumber.ToString();
                        nLableUsedDevice.Text = keyPolicy.UsedElementsNumber.ToString();
                    });
                }

                if (snmpBindings != null)
                {
                    // Each binding becomes a grid row holding its endpoint and active flag.
                    List<DataGridSNMPRow> bindings = new List<DataGridSNMPRow>();
                    foreach (var item in snmpBindings)
                    {
                        bindings.Add(new DataGridSNMPRow(item.EndPoint, item.IsActive));
                    }
                    Tools.DispatcherBeginInvoke(() =>
                    {
                        // The grid is shown only when there is at least one binding, and the label
                        // below is chosen by the same count.
                        if (snmpBindings.Count > 0)
                        {
                            dataGridSNMPBindings.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            dataGridSNMPBindings.Visibility = Visibility.Collapsed;
                        }

                        dataGridSNMPBindings.ItemsSource = bindings;
                        if (snmpBindings.Count > 0)
                        {
                            LabelSNMPBindings.Content = Translation.dictionary.Instance["Opened SNMP Ports"];
                        }
                        else
                        {
                            LabelSNMPBindings.Content = Translation.dictionary.Instance["No open SNMP ports"];
                        }
                    });
                }
                // Queued last, so the progress bar is hidden after the updates posted above.
                Tools.DispatcherBeginInvoke(() =>
                {
                    LoadProgressBar.Visibility = Visibility.Collapsed;
                });
            }
            catch (Exception ex)
            {
                // Queued after any partial updates already posted, so a failed load ends with the
                // placeholders shown rather than a mix of old and new values.
                Tools.DispatcherBeginInvoke(() =>
                {
                    setDefaultData();
                    LoadProgressBar.Visibility = Visibility.Collapsed;
                });
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("DiagnosticWindow error:", ex);
            }
        }

        /// <summary>
        /// IsBackground keeps this thread from holding the process open when the application exits.
        /// </summary>
        void InitThread()
        {
            initThread = new Thread(InitNew);
            initThread.IsBackground = true;
            initThread.Start();
        }

        /// <summary>
        /// Must run on the UI thread. It shows the progress bar, hides both grids and sets every
        /// value label to the translated "NoData" text; the SNMP label is left as it was.
        /// </summary>
        void setDefaultData()
        {
            lblNumberVersion.Title = Translation.dictionary.Instance["Version number"];
            lblLicenseTitle.Text = Translation.dictionary.Instance["The license includes:"];

            LoadProgressBar.Visibility = Visibility.Visible;

            dataGridConUsers.Visibility = Visibility.Collapsed;
            dataGridSNMPBindings.Visibility = Visibility.Collapsed;

            lblAdressIP.Text = Translation.dictionary.Instance["NoData"];
            lblVersion.Text = Translation.dictionary.Instance["NoData"];
            lblNumberVersion.Text = Translation.dictionary.Instance["NoData"];
            lblCPU.Text = Translation.dictionary.Instance["NoData"];
            liblRAM.Text = Translation.dictionary.Instance["NoData"];
            nLableMaxDevice.Text = Translation.dictionary.Instance["NoData"];
            nLableUsedDevice.Text = Translation.dictionary.Instance["NoData"];
            nLableMaxClients.Text = Translation.dictionary.Instance["NoData"];
            RBLicenseOption.Selection.Text = Translation.dictionary.Instance["NoData"];
            lblConnectedUsers.Content = $"{Translation.Texts.ConnectedOperators} ({Translation.dictionary.Instance["NoData"]}):";
        }

        /// <summary>
        /// Reapplies the translated captions. It reads connectedUsers and snmpBindings, so it needs
        /// a load that has already assigned both.
        /// </summary>
        public void SetText()
        {
            lblNumberVersion.Title = Translation.dictionary.Instance["Version number"];
            lblLicenseTitle.Text = Translation.dictionary.Instance["The license includes:"];

            lblConnectedUsers.Content = $"{Translation.Texts.ConnectedOperators} ({connectedUsers.Count}):";
            if (snmpBindings.Count > 0)
            {
                LabelSNMPBindings.Content = Translation.dictionary.Instance["Opened SNMP Ports"];
            }
            else
            {
                LabelSNMPBindings.Content = Translation.dictionary.Instance["No open SNMP ports"];
            }
        }

        /// <summary>
        /// Each option's ToString() is used as a translation key, and the translated names are
        /// joined with ", ". For example, two options give "X, Y", and an empty array gives an
        /// empty string.
        /// </summary>
        private string displayLicenseInfo(LicenseOption[] licenseOption)
        {
            StringBuilder licenseInfo = new StringBuilder();
            for (int i = 0; i < licenseOption.Length; i++)
            {
                licenseInfo.Append(Translation.dictionary.Instance[(licenseOption[i].ToString())]);
                // A separator is added only between items, never after the last one.
                if (i < licenseOption.Length - 1)
                {
                    licenseInfo.Append(", ");
                }
            }
            return licenseInfo.ToString();
        }

        private void dataGridConUsers_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are numbered from one, so the row at index 0 shows "1".
            e.Row.Header = (e.Row.GetIndex() + 1).ToString();
        }

        /// <summary>
        /// The Refresh button reloads all data on a new worker thread.
        /// </summary>
        internal override void OnRefresh()
        {
            InitThread();
        }

        private void CfgControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitThread();
        }
    }
}
