/*
 * Edits where one Polon panel sits in a panel network: its panel number, master, transmission
 * panel, COM port and the panels that share its surveillance area. The nested helper keeps only
 * the Polon4100, Polon4500 and Polon4900 objects from the shared list. From those it derives the
 * master and transmission lists that fill the two combo boxes. The constructor builds one checkbox
 * per possible panel number, fills the combos, then loads the panel's current values into the
 * controls. Save writes the controls back into the same Polon instance, warns if another panel
 * under that master has the same number, and closes.
 */
using Calsavex.NIS.Common;
using System.Windows;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;
using Translation;

namespace Calsavex.NIS.Client
{
    public partial class PolonNetwork : ToolWindowBase
    {
        /// <summary>
        /// Holds the shared object list and three lists derived from it once, in the constructor;
        /// the lists are not rebuilt if the objects change afterwards.
        /// </summary>
        protected class Polon_AppObject
        {
            #region Fields
            private List<Calsavex.NIS.Common.AppObject> appObjects;
            public List<Polon> appPolon;
            public List<Polon> appMastersPolon;
            public List<Polon> appTransmisionPolon;
            #endregion Fields

            #region Constructors
            public Polon_AppObject(List<Calsavex.NIS.Common.AppObject> appObjects)
            {
                this.appObjects = appObjects;

                // appPolon is still null at this point, so the block always runs. FindPolons must
                // come first because the master and transmission filters read appPolon.
                if (appPolon == null)
                {
                    appPolon = FindPolons();
                    appMastersPolon = FindPolonMasters();
                    appTransmisionPolon = FindPolonTrans();
                }
            }
            #endregion Constructors

            #region Methods 
            /// <summary>
            /// Returns a new list of the Polon4100, Polon4500 and Polon4900 objects; a null object
            /// list yields an empty list.
            /// </summary>
            public List<Polon> FindPolons()
            {
                var appPolon = new List<Polon>();
                if (appObjects != null)
                {
                    foreach (var o in appObjects)
                    {
                        if (o is Polon4100 || o is Polon4500 || o is Polon4900)
                        {
                            appPolon.Add(o as Polon);
                        }
                    }
                }
                return appPolon;
            }

            public List<Polon> FindPolonMasters()
            {
                var appPolon = new List<Polon>();
                if (this.appPolon != null)
                {
                    foreach (var o in this.appPolon)
                    {
                        // A panel counts as a master only when its network type is 1 and its
                        // MasterId is nonzero; ReadNetworkCentralConfiguration gives a master its
                        // own Id as MasterId.
                        if (o.MasterId != 0 && o.NetworkCentralType == 1)
                        {
                            appPolon.Add(o);
                        }
                    }
                }
                return appPolon;
            }

            private List<Polon> FindPolonTrans()
            {
                var appTrans = new List<Polon>();
                if (this.appPolon != null)
                {
                    foreach (var o in this.appPolon)
                    {
                        if (o.TransmissionCentral)
                        {
                            appTrans.Add(o);
                        }
                    }
                }
                return appTrans;
            }

            /// <summary>
            /// Looks for another panel, judged by Id, with the same MasterId and CentNb, meaning
            /// the same number in the same network. It only shows a warning: nothing is returned
            /// and the caller carries on.
            /// </summary>
            public void CheckNetworkCentralConfiguration(Polon polonNet)
            {
                var p = (from ao in appObjects.Cast<AppObject>()
                         where (ao is Polon4100 || ao is Polon4500 || ao is Polon4900)
                             && ao.Id != polonNet.Id
                             && (ao as Polon).MasterId == polonNet.MasterId
                             && (ao as Polon).CentNb == polonNet.CentNb
                         select ao).FirstOrDefault();
                if (p != null)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Control panel with this number already exists"]);
                }
            }

            /// <summary>
            /// Matches names exactly and takes the first hit; a name that matches no master gives
            /// 0.
            /// </summary>
            public long GetMasterId(string name)
            {
                long id = 0;

                var o = (from ao in appMastersPolon.Cast<AppObject>()
                         where ao.Name == name
                         select ao).FirstOrDefault();
                if(o != null)
                    id = o.Id;

                return id;
            }

            /// <summary>
            /// Same lookup as GetMasterId, but over the transmission panels.
            /// </summary>
            public long GetTransitionId(string name)
            {
                long id = 0;

                var o = (from ao in appTransmisionPolon.Cast<AppObject>()
                         where ao.Name == name
                         select ao).FirstOrDefault();
                if (o != null)
                    id = o.Id;

                return id;
            }

            /// <summary>
            /// Searches only when there is exactly one master; otherwise it returns 2, the lowest
            /// slave number. The numbers used under that master are sorted and walked from 1, and
            /// the first gap is returned. For 1, 2, 4 the counter goes 1, 2, 3, meets 4 and returns
            /// 3. For 1, 2, 3 the loop ends and 4 is returned. With a null object list nothing is
            /// walked and 1 is returned.
            /// </summary>
            public int GetFirstFreeCentralNumber()
            {
                int i = 1;

                if (appMastersPolon.Count == 1)
                {
                    long masterId = appMastersPolon.FirstOrDefault().Id;
                    //get numbers where masterId is equal of appPolon.MasterId
                    if (appObjects != null)
                    {
                        foreach (int n in appPolon.Where(a => a.MasterId == masterId).Select(a => a.CentNb).OrderBy(a => a))
                        {
                            if (n == i)
                            {
                                i++;
                            }
                            else
                            {
                                return i;
                            }
                        }
                    }
                    return i;
                }
                else
                    return 2;

            }

            #endregion Methods
        }


        #region Fields
        private Polon polonNet;
        private Polon_AppObject PolonAppObjects;
        private List<Calsavex.NIS.Common.AppObject> appObjects;
        /// <summary>
        /// Remembers whether the checkbox of the currently chosen panel number was unchecked before
        /// it was forced on and locked, so that it can be restored when the number changes.
        /// </summary>
        private bool uncheck = true;

        #endregion Fields

        #region Constructors
        public PolonNetwork(Polon polon, List<Calsavex.NIS.Common.AppObject> appObjects)
        {
            InitializeComponent();

            this.appObjects = appObjects;
            this.polonNet = polon;
            PolonAppObjects = new Polon_AppObject(appObjects);

            // The checkboxes and combo items must exist before SetNetworkCentralConfiguration
            // runs, because it indexes the checkboxes and selects combo entries by name.
            FillCheckBoxes(polonNet);
            FillMasterSelect(PolonAppObjects.appMastersPolon);
            FillTransSelect(PolonAppObjects.appTransmisionPolon);
            SetNetworkCentralConfiguration(polonNet);
            SetTexts();
        }

        private void FillMasterSelect(List<Polon> listMasters)
        {
            if (listMasters != null)
            {
                cbMasterSelect.Items.Clear();
                foreach (AppObject ao in listMasters)
                {
                    cbMasterSelect.Items.Add(ao.Name);
                }
            }
        }

        private void FillTransSelect(List<Polon> listTr)
        {
            if (listTr != null)
            {
                cbTransmisionSelect.Items.Clear();
                foreach (AppObject ao in listTr)
                {
                    cbTransmisionSelect.Items.Add(ao.Name);
                }
            }
        }

        private void FillCheckBoxes(Polon polon)
        {
            // A Polon4100 network allows panel numbers 1 to 4 and any other type allows 1 to 31.
            // Capping the number spinner at the same value keeps every selectable number inside
            // the checkbox list, where number n is child n - 1.
            int max = polon is Polon4100 ? 4 : 31;
            nUpDownCentralNumber.Max = max;
            for (int i = 1; i <= max; i++)
            {
                gChk.Children.Add(SetCheckBox(i));
            }
        }

        private CheckBox SetCheckBox(int i)
        {
            CheckBox chk = new CheckBox();
            // ReadNetworkCentralConfiguration parses the number back from this name after the
            // first three characters, so the prefix must stay three characters long.
            chk.Name = "Chk" + i;
            chk.Margin = new Thickness(4.0, 3.0, 4.0, 3.0);
            chk.Style = FindResource("StyleFont") as Style;
            chk.Content = Translation.dictionary.Instance["Control panel"] + " " + i;
            // Lays the boxes out in columns of ten: 1 to 10 in column 0, 11 to 20 in column 1, and
            // 21 to 31 in column 2. For example, box 25 goes to column 2, row 4.
            if (i >= 1 && i <= 10)
            {
                Grid.SetColumn(chk, 0);
                Grid.SetRow(chk, i - 1);
            }
            else if (i >= 11 && i <= 20)
            {
                Grid.SetColumn(chk, 1);
                Grid.SetRow(chk, i - 11);
            }
            else
            {
                Grid.SetColumn(chk, 2);
                Grid.SetRow(chk, i - 21);
            }

            return chk;
        }

        private void SetTexts()
        {
            Title = Translation.dictionary.Instance["Network configuration"];
            nUpDownCentralNumber.Title = Translation.dictionary.Instance["Control panel number"];
            chkbTransmissionCentral.Content = Translation.dictionary.Instance["Transmission control panel"];
            nUpDownCom.Title = Translation.dictionary.Instance["COM"];
            lblCentralGroup.Content = Translation.dictionary.Instance["Common area of surveillance"];
            cbMasterSelect.Title = Translation.dictionary.Instance["Selection of Master"];
            btCancel.Content = Translation.dictionary.Instance["Cancel"];
            txtBlkTransmissionCentral.Foreground = (Brush)new BrushConverter().ConvertFromString("#FFFF7200");
            txtBlkTransmissionCentral.Text = Translation.dictionary.Instance["After changing transmission control panel or port " +
                            "COM for control panels, permanently disconnect and " +
                            "connect all transmission control panels."];
        }

        private void SetNetworkCentralConfiguration(Polon polonNet)
        {
            // CentNb 0 marks a panel without a number yet. With no master it gets 1 and so becomes
            // the master; otherwise it gets the first free number under the single master.
            if (polonNet.CentNb == 0)
            {
                if (PolonAppObjects.appMastersPolon.Count == 0)
                {
                    nUpDownCentralNumber.Value = 1;
                }
                else
                {
                    nUpDownCentralNumber.Value = PolonAppObjects.GetFirstFreeCentralNumber();
                }
            }
            else
            {
                nUpDownCentralNumber.Value = polonNet.CentNb;
                chkbTransmissionCentral.IsChecked = polonNet.TransmissionCentral;
            }

            // Group entries index the checkbox list directly, so each one must lie between 1 and
            // the checkbox count; entries of 0 are skipped.
            foreach (int i in polonNet.CentralGroup)
            {
                if (i == 0)
                    continue;
                if (gChk.Children[i - 1] is CheckBox)
                {
                    (gChk.Children[i - 1] as CheckBox).IsChecked = true;
                }
            }

            nUpDownCom.Value = polonNet.Com;
            // The COM port can only be changed while the panel is not connected.
            nUpDownCom.IsEnabled = !polonNet.IsConnected;
            SelectMaster();
            SelectTrans();
        }

        /// <summary>
        /// Selects the combo entry of the panel's current master. If there is no match and exactly
        /// one master exists, that master is preselected.
        /// </summary>
        private void SelectMaster()
        {
            var o = (from ao in PolonAppObjects.appMastersPolon.Cast<AppObject>()
                     where ao.Id == polonNet.MasterId
                     select ao).FirstOrDefault();
            if (o != null)
            {
                this.cbMasterSelect.SelectedValue = o.Name;
            }
            else
            {
                if (PolonAppObjects.appMastersPolon.Count == 1)
                {
                    cbMasterSelect.SelectedValue = PolonAppObjects.appMastersPolon[0].Name;
                }
            }
        }

        /// <summary>
        /// Same selection rule as SelectMaster, applied to the transmission panel.
        /// </summary>
        private void SelectTrans()
        {
            var o = (from ao in PolonAppObjects.appTransmisionPolon.Cast<AppObject>()
                     where ao.Id == polonNet.TransmisionId
                     select ao).FirstOrDefault();
            if (o != null)
            {
                this.cbTransmisionSelect.SelectedValue = o.Name;
            }
            else
            {
                if (PolonAppObjects.appTransmisionPolon.Count == 1)
                {
                    cbTransmisionSelect.SelectedValue = PolonAppObjects.appTransmisionPolon[0].Name;
                }
            }
        }

        /// <summary>
        /// Keeps the panel's own number inside its shared surveillance group by forcing the box for
        /// the new number on and disabling it; the box's earlier state is saved in uncheck.
        /// Example: moving from 2 to 3 while box 3 is unchecked restores box 2, sets uncheck to
        /// true, then checks and locks box 3. Value must be at least 1 because it indexes the
        /// checkbox list.
        /// </summary>
        private void nUpDownCentralNumber_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Number 1 makes this panel the master, so there is no master to choose.
            if (nUpDownCentralNumber.Value == 1)
            {
                lbMasterSlave.Content = "Master";
                cbMasterSelect.Visibility = Visibility.Collapsed;
            }
            else
            {
                lbMasterSlave.Content = "Slave";
                cbMasterSelect.Visibility = Visibility.Visible;
            }
            //chk uncheck
            foreach (UIElement gc in gChk.Children)
            {
                // A disabled box is the one locked for the previous number. It is unlocked and put
                // back to its state before locking, which is unchecked when uncheck is true. On
                // the first call no box is disabled.
                if (gc is CheckBox && !(gc as CheckBox).IsEnabled)
                {
                    (gc as CheckBox).IsEnabled = true;
                    (gc as CheckBox).IsChecked = !uncheck;
                }
            }
            //chk check
            uncheck = !(gChk.Children[(int)nUpDownCentralNumber.Value - 1] as CheckBox).IsChecked.Value;
            (gChk.Children[(int)nUpDownCentralNumber.Value - 1] as CheckBox).IsChecked = true;
            (gChk.Children[(int)nUpDownCentralNumber.Value - 1] as CheckBox).IsEnabled = false;

        }

        private void ReadNetworkCentralConfiguration()
        {
            // Rebuilds the group from scratch out of the checked boxes, taking each number from
            // the box name; for example, Chk12 gives 12. The locked own-number box is always
            // included.
            polonNet.CentralGroup = new List<int>();

            foreach (UIElement gc in gChk.Children)
            {
                if (gc is CheckBox)
                {
                    if ((gc as CheckBox).IsChecked.Value)
                    {
                        int res = int.Parse((gc as CheckBox).Name.Substring(3));
                        polonNet.CentralGroup.Add(res);
                    }
                }
            }

            polonNet.Com = (int)nUpDownCom.Value;
            polonNet.CentNb = (int)nUpDownCentralNumber.Value;
            // Number 1 is the master (type 1); any other number is a slave.
            polonNet.NetworkCentralType = (int)nUpDownCentralNumber.Value == 1 ? 1 : 0;

            polonNet.TransmissionCentral = chkbTransmissionCentral.IsChecked.Value;

            if (polonNet.NetworkCentralType == 1)
            {
                // A master is its own master, so GetFirstFreeCentralNumber counts the master's
                // number 1 as used.
                polonNet.MasterId = polonNet.Id;
            }
            else
            {
                // A name that matches no master leaves MasterId at 0.
                polonNet.MasterId = PolonAppObjects.GetMasterId((string)cbMasterSelect.SelectedValue);
            }

            if (polonNet.TransmissionCentral)
            {
                polonNet.TransmisionId = polonNet.Id;
            }
            else
            {
                polonNet.TransmisionId = PolonAppObjects.GetTransitionId((string)cbTransmisionSelect.SelectedValue);
            }


        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// Writes the controls into polonNet, the instance the caller passed in, before the
        /// duplicate check so that the check sees the new number. The window closes even when the
        /// warning appears.
        /// </summary>
        private void btSave_Click(object sender, RoutedEventArgs e)
        {
            ReadNetworkCentralConfiguration();
            PolonAppObjects.CheckNetworkCentralConfiguration(polonNet);
            DoClose();
        }

        #endregion Constructors
    }
}
