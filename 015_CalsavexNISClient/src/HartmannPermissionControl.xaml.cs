/*
 * Shows Hartmann key-system personnel in a list and, for the selected person, a tree of devices
 * with the keys that person can use. The list comes from the constructor or from refresh. Refresh
 * reads user-to-medium rows from the first Hartmann database with Dapper. It matches each medium
 * ID to a HartmannKey among the client's current app objects and adds that key's parent Hartmann
 * device. Selecting a person rebuilds the tree from their devicesPermissions: one node per
 * Hartmann, with child keys whose system number matches. compreChanges checks a person against the
 * list given to the constructor.
 */
using Dapper;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Calsavex.NIS.Client
{
    public partial class HartmannPermissionControl : UserControl
    {
        private long deviceId { get; set; }
        string code { get; set; }

        /// <summary>
        /// Holds the constructor's users sorted by databaseID. compreChanges looks originals up
        /// here, and refresh leaves this list unchanged.
        /// </summary>
        List<HartmannPersonel> userList = new List<HartmannPersonel>();

        public HartmannPermissionControl()
        {
            InitializeComponent();
            // Titles are looked up in the translation dictionary by their English text.
            treeViewTitleTextBlock.Text = Translation.dictionary.Instance["Choose device to display keys"];
            userListTitleTextBlock.Text = Translation.dictionary.Instance["Users with access to keys"] + ":";
        }
        public HartmannPermissionControl(List<HartmannPersonel> users, long idOfDevice) : this()
        {
            userList = users.OrderBy(x => x.databaseID).ToList();

            listViewHartmannPersonel.ItemsSource = userList;
            deviceId = idOfDevice;
        }
        private void listViewHartmannPersonel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StatusLabel.Content = "";
            AlertLabel.Content = "";
            // SelectedItem is null after refresh clears the selection, so the tree is not rebuilt
            // in that case.
            if (listViewHartmannPersonel.SelectedItem != null)
                load((listViewHartmannPersonel.SelectedItem as HartmannPersonel).devicesPermissions);

        }
        private void load(List<AppObject> appObjects)
        {
            treeViewTitleTextBlock.Visibility = Visibility.Visible;
            List<NodeClass> NodeList = new List<NodeClass>();
            // Only Hartmann devices become top-level nodes. Keys are attached in the next pass,
            // and other object kinds are ignored.
            foreach (var x in appObjects)
            {
                if (x is Hartmann)
                {
                    TreeViewItem i = new TreeViewItem();
                    i.Header = x.Name; 
                    NodeClass node = new NodeClass();
                    node.Device = x as Hartmann;
                    node.Node = i;
                    NodeList.Add(node);
                }
            }
            foreach (var x in NodeList)
            {
                // Example: a device with HartmannNb 3 gets every HartmannKey whose
                // HartmannSystemNb is 3. A key whose system number matches no listed device is not
                // shown.
                x.Node.ItemsSource = appObjects.Where(xx => xx is HartmannKey && (xx as HartmannKey).HartmannSystemNb == x.Device.HartmannNb).Select(xx => xx as HartmannKey).ToList();
            }
            // The old tree is cleared only after the new nodes are built, so the previous person's
            // tree is replaced as a whole.
            treeViewDevices.Items.Clear();
            foreach (var x in NodeList)
            {
                treeViewDevices.Items.Add(x.Node);
            }
        }

        private void refreshBtn_Click(object sender, RoutedEventArgs e)
        {
            treeViewDevices.Items.Clear();
            treeViewTitleTextBlock.Visibility = Visibility.Hidden;
            List<DatabaseUsers> users = new List<DatabaseUsers>();
            List<HartmannPersonel> hartmannPersonelList = new List<HartmannPersonel>();
            List<AppObject> appObjects = ClientSide.Instance.CurrentAppObjects;
            List<HartmannDataBase> databases = appObjects.Where(xx => xx is HartmannDataBase).Select(xx => xx as HartmannDataBase).ToList();
            // Only the first HartmannDataBase among the current app objects is queried, and the
            // code expects at least one to be present.
            using (SqlConnection connection = new SqlConnection(databases[0].connectionString))
            {
                // The join returns one row per user-object pair, so a user with three objects
                // appears three times.
                users = connection.Query<DatabaseUsers>("SELECT u.userID, u.surName, u.firstName, o.mediumID FROM tblUser as u, tblUserObject as uo, tblObject as o WHERE u.userID = uo.userID AND uo.objectID = o.objectID ORDER BY u.userID;").ToList();
            }

            //grupisanje po userID
            hartmannPersonelList = new List<HartmannPersonel>();
            foreach(var user in users)
            {
                // exist stays true only when no entry built so far has this userID, so each user
                // is processed once despite repeated rows.
                bool exist = true;
                foreach(var hart in hartmannPersonelList)
                {
                    if (user.UserID == hart.databaseID)
                        exist = false;
                }

                if(exist)
                {
                    List<int> mediums = new List<int>();
                    using (SqlConnection connection = new SqlConnection(databases[0].connectionString))
                    {
                        // A second query per user fetches that user's medium IDs, filtered by the
                        // userId parameter.
                        mediums = connection.Query<int>("SELECT o.mediumID FROM tblUser as u, tblUserObject as uo, tblObject as o WHERE u.userID = uo.userID AND uo.objectID = o.objectID AND u.userID = @userId ORDER BY u.userID;", new { userId = user.UserID }).ToList();
                    }

                    //DEVICE KLJUCEVI KOJI SU U TABELI
                    List<AppObject> universalObjectCollectionSelectedDevice = new List<AppObject>();
                    foreach (var medium in mediums)
                    {
                        // Takes the first key with a matching MediumID. A medium with no key adds
                        // nothing and finds no parent.
                        var key = appObjects.Where(xx => xx is HartmannKey && (xx as HartmannKey).MediumID == medium).Select(xx => xx as HartmannKey).FirstOrDefault();
                        Hartmann parent = null;
                        if (key != null)
                        {
                            universalObjectCollectionSelectedDevice.Add(key);
                            parent = appObjects.Where(xx => xx is Hartmann && (xx as Hartmann).HartmannNb == key.HartmannSystemNb).Select(xx => xx as Hartmann).FirstOrDefault();
                        }
                        if (parent != null)
                        {
                            //provera da li je vec dodata
                            bool exists = true;
                            // Checks the parent's Id against everything collected so far, keys
                            // included, so a device shared by several keys is added once, right
                            // after its first key.
                            foreach (var xx in universalObjectCollectionSelectedDevice)
                            {
                                if (parent.Id == xx.Id)
                                    exists = false;
                            }

                            if(exists)
                                universalObjectCollectionSelectedDevice.Add(parent);
                        }
                    }

                    // The person is tied to the Id of the queried database and carries the mixed
                    // key-and-device list used by load.
                    hartmannPersonelList.Add(new HartmannPersonel(user.SurName, user.FirstName, databases[0].Id, user.UserID, universalObjectCollectionSelectedDevice));
                }
            }

            listViewHartmannPersonel.SelectedItem = null;
            // Clearing the selection and detaching the old source before binding means no stale
            // person stays selected against the new list.
            listViewHartmannPersonel.ItemsSource = null;
            listViewHartmannPersonel.ItemsSource = hartmannPersonelList;
        }
        /// <summary>
        /// Returns false only when userList holds a person with the same databaseID and CompareTo
        /// gives 0. A person not found there counts as changed.
        /// </summary>
        private bool compreChanges(HartmannPersonel person)
        {
            HartmannPersonel original = userList.Where(xx=>xx.databaseID == person.databaseID).FirstOrDefault();
            if (original != null)
            {
                if (original.CompareTo(person) == 0)
                    return false;
            }
            return true;
        }
    }
}
