/*
 * Lets the user pick a key system from a SQL Server database and turns that choice into a new
 * Hartmann central plus its generated children. The constructor loads one row per system, with its
 * lowest medium ID and key count, and binds the grid to that list. Reading Central, directly or
 * through NewDevices, first checks that a grid row is selected, then creates the central once
 * under the next free Key Management number; later reads return that same object. NewDevices then
 * has the database object generate children from the chosen system's key count and first medium
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Dapper;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for HartmannPropControl.xaml
    /// </summary>
    public partial class HartmannPropControl : UserControl, ISetProp, INewDevice
    {
        /// <summary>
        /// Reassigned by each using block in getSystemsInfo and disposed at the end of it, so no
        /// connection stays open afterwards.
        /// </summary>
        [NonSerialized]
        private SqlConnection connection;

        private HartmannDataBase HartmannDB { get; set; }


        public ObservableCollection<SystemInfo> systemsInfo;
        /// <summary>
        /// Both indices start at 0; selectedDBSysIndex goes to the new central and
        /// selectedSystemsInfoIndex picks the systemsInfo row for the children.
        /// </summary>
        public int selectedDBSysIndex = 0;
        public int selectedSystemsInfoIndex = 0;

        private Common.Hartmann _central;

        public HartmannPropControl(HartmannDataBase hartmannDB)
        {
            HartmannDB = hartmannDB;
            // Runs before InitializeComponent and the DataContext assignment so the list exists
            // when the grid is bound; if the query throws a SqlException, systemsInfo stays null.
            getSystemsInfo();
            InitializeComponent();
            systemsDataGrid.DataContext = this.systemsInfo;
            // Translations
            choseSystemsTextBlock.Text = dictionary.Instance["Chose system"];
            systemNameColumn.Header = dictionary.Instance["Name"];
            keysNumberColumn.Header = dictionary.Instance["Number of keys"];
        }


        private void getSystemsInfo()
        {
            try
            {

                using (connection = new SqlConnection(HartmannDB.connectionString))
                {
                    // WITH NO_WAIT fails rather than rolling back open transactions of other sessions on
                    // the ecos database; the broker is only enabled when it is still off.
                    try
                    {
                        connection.Execute("IF (SELECT is_broker_enabled FROM sys.databases WHERE name = 'ecos') = 0 ALTER DATABASE ecos SET ENABLE_BROKER WITH NO_WAIT;");
                    }
                    catch (SqlException e)
                    {
                        // A failure to enable the broker is only logged; the system query below
                        // still runs.
                        Trace.WriteLine("Error: " + e.Message);
                    }
                }

                var systemsInfos = new List<SystemInfo>();

                using (connection = new SqlConnection(HartmannDB.connectionString))
                {
                    // The inner join with GROUP BY leaves out any system with no rows in
                    // tblSystemMedium; media 5, 6 and 9 in system 1 give FirstMediumID 5 and
                    // keysNumber 3.
                    systemsInfos = connection.Query<SystemInfo>("SELECT " + 
                        "min(m.mediumID)as FirstMediumID, s.systemID, s.sysName, Count(m.mediumID) as keysNumber " +
                                                                "FROM dbo.tblSystem as s, dbo.tblSystemMedium as m " +
                                                                "WHERE s.systemID = m.systemID " +
                                                                "GROUP BY s.systemID, s.sysName " +
                                                                "ORDER BY s.systemID").ToList();
                }

                systemsInfo = new ObservableCollection<SystemInfo>(systemsInfos);

            }
            catch (SqlException e)
            {
                Trace.WriteLine("Error: " + e.Message);
            }

        }

        public HartmannPropControl(Common.Hartmann central, HartmannDataBase hartmannDB)
            : this(hartmannDB)
        {


        }

        public bool AllSet
        {
            get
            {
                // Ready as soon as the grid has any selected row; nothing else is checked.
                if (systemsDataGrid.SelectedIndex == -1) return false;
                return true;
            }
        }

        public Common.Hartmann Central
        {
            get
            {
                if (AllSet)
                {
                    // The central is built only once; a value given through the setter also skips
                    // creation.
                    if (_central == null)
                    {
                        // Raised before the check, so the number always moves on;
                        // setKeyManagementNo then skips numbers that existing centrals already
                        // hold.
                        HartmannDB.KeyManagementNo++;
                        setKeyManagementNo();
                        _central = new Common.Hartmann("Key Management" + HartmannDB.KeyManagementNo.ToString(), HartmannDB.Id, HartmannDB, this.selectedDBSysIndex);
                    }
                    else
                    {
                        this.SetProp();
                    }

                    return _central;
                }
                else
                {
                    // Every read without a selection shows this message and returns null.
                    MessageWindow.Show(dictionary.Instance["Set all fields"], MessageBoxButton.OK, MessageBoxImage.None);
                    return null;
                }

            }
            set
            {
                this.DataContext = value;
                _central = value;
            }
        }

        private void setKeyManagementNo()
        {
            foreach (var central in ClientSide.Instance.CurrentAppObjects.Where(xx => xx is Common.Hartmann).Select(xx => xx as Common.Hartmann).ToList())
            {
                // On a match the number is raised and the whole list is scanned again by
                // recursion; with centrals 2 and 3 present and KeyManagementNo at 2, it ends at 4.
                if (central.HartmannNb == HartmannDB.KeyManagementNo)
                {
                    HartmannDB.KeyManagementNo++;
                    setKeyManagementNo();
                }
            }
        }

        #region ISetProp Members

        public void SetProp()
        {
        }

        #endregion - ISetProp Members

        #region INewDevice Members

        public List<AppObject> NewDevices
        {
            get
            {
                List<AppObject> newDevices = new List<AppObject>();
                // Central is read up to three times here: only the first read may create the
                // object, and later reads return the same instance after the empty SetProp.
                // Without a selection the list comes back empty.
                if (Central != null)
                {
                    newDevices.Add(Central);
                    newDevices.AddRange(GetDeafultInputsAndOutputs(Central.Id, Central.HartmannNb));
                }
                return newDevices;
            }
        }

        private List<AppObject> GetDeafultInputsAndOutputs(long parentId, int centralNr)
        {
            List<AppObject> list = new List<AppObject>();
            // Both values come from the row at selectedSystemsInfoIndex of the list loaded in the
            // constructor.
            int keyQuantity = systemsInfo[selectedSystemsInfoIndex]._keysNumber;
            int firstMediumId = systemsInfo[selectedSystemsInfoIndex].FirstMediumID;
            list.AddRange(HartmannDB.GenerateChildren(keyQuantity, firstMediumId, centralNr));
            return list;
        }


        #endregion - INewDevice Members
    }
}
