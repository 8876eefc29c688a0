/*
 * WPF control that shows the machine's drives as a tree of folders, keeps the selected folder in
 * sync with the CurrentFolder property in both directions, and lets the user create, rename and
 * delete folders. Root drive nodes are built by CreateDisksItems, filtered by DiskTypesAllowed and
 * DisallowedLocations. Child folders load lazily: a node with subfolders holds one
 * TreeViewItemEmpty placeholder, the Expanded handler swaps it for real children, and the
 * Collapsed handler puts it back. Editing state is shared through EditableItem and NewFolder, and
 * NewFolderAllowed and DeleteFolderAllowed gate the buttons, the context menu and editing.
 */
#region Using directives

using Quasaren.Forms.CalviMex;
using Quasaren.Forms.FileDialog.Controls.Items;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;

#endregion using directives

namespace Quasaren.Forms.FileDialog.Controls {
    /// <summary>
    /// Interaction logic for FolderTree.xaml
    /// </summary>
    public partial class FolderTree : UserControl {

        public FolderTree() {
            InitializeComponent();
            // Captions are assigned after InitializeComponent because the named menu items and
            // buttons exist only once the XAML has been loaded.
            this.menuCreate.Header = Translation.text_NewDirectory;
            this.menuDelete.Header = Translation.text_DeleteDirectory;
            this.btnDelDir.Content = Translation.text_DeleteDirectory;
            this.btnNewDir.Content = Translation.text_NewDirectory;
        }

        #region dependency property
        /// <summary>
        /// Defaults to null. The change callback drives SelectFolder, so assigning a path expands
        /// and selects the matching node.
        /// </summary>
        public static readonly DependencyProperty CurrentFolderProperty = DependencyProperty.Register("CurrentFolder", typeof(string), typeof(FolderTree), new FrameworkPropertyMetadata(null, OnCurrentFolderChanged));

        /// <summary>
        /// Re-entrancy guard for the CLR setter. Selecting a node raises SelectedItemChanged, which
        /// assigns CurrentFolder again. While the outer assignment runs, that nested assignment is
        /// dropped. Bindings and direct SetValue calls bypass this setter and its guard.
        /// </summary>
        private bool preventSelect = false;

        public string CurrentFolder {
            get { return (string)GetValue(CurrentFolderProperty); }
            set {
                if (preventSelect == false) {
                    preventSelect = true;
                    this.SetValue(CurrentFolderProperty, value);
                    preventSelect = false;
                }
            }
        }

        private static void OnCurrentFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((FolderTree)d).OnCurrentFolderChanged(e);
        }

        protected virtual void OnCurrentFolderChanged(DependencyPropertyChangedEventArgs e) {
            // A null value reaches SelectFolder, which ignores it, so clearing the property leaves
            // the current selection in place.
            string newfolder = (string)e.NewValue;
            SelectFolder(newfolder);
        }

        public static readonly DependencyProperty NewFolderAllowedProperty = DependencyProperty.Register("NewFolderAllowed", typeof(bool), typeof(FolderTree), new FrameworkPropertyMetadata(true, OnNewFolderAllowedChanged));
        public bool NewFolderAllowed {
            get {
                // The Utils.DisableCreate switch overrides the stored value, so the getter can
                // report false even when the property was set to true.
                if (Utils.DisableCreate) return false;
                return (bool)GetValue(NewFolderAllowedProperty);
            }
            set {
                this.SetValue(NewFolderAllowedProperty, value);
            }
        }

        private static void OnNewFolderAllowedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((FolderTree)d).OnNewFolderAllowedChanged(e);
        }

        protected virtual void OnNewFolderAllowedChanged(DependencyPropertyChangedEventArgs e) {
            UpdatePanelModify();
        }

        public static readonly DependencyProperty DeleteFolderAllowedProperty = DependencyProperty.Register("DeleteFolderAllowed", typeof(bool), typeof(FolderTree), new FrameworkPropertyMetadata(true, OnDeleteFolderAllowedChanged));
        public bool DeleteFolderAllowed {
            get {
                // The Utils.DisableDeleting switch overrides the stored value in the same way that
                // creation is gated above.
                if (Utils.DisableDeleting) return false;
                return (bool)GetValue(DeleteFolderAllowedProperty);
            }
            set {
                this.SetValue(DeleteFolderAllowedProperty, value);
            }
        }

        private static void OnDeleteFolderAllowedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((FolderTree)d).OnDeleteFolderAllowedChanged(e);
        }

        protected virtual void OnDeleteFolderAllowedChanged(DependencyPropertyChangedEventArgs e) {
            UpdatePanelModify();
        }
        public static readonly DependencyProperty DisallowedLocationsProperty = DependencyProperty.Register("DisallowedLocations", typeof(string[]), typeof(FolderTree), new FrameworkPropertyMetadata(null, OnDisallowedLocationsChanged));
        public string[] DisallowedLocations {
            get {
                return (string[])GetValue(DisallowedLocationsProperty);
            }
            set {
                this.SetValue(DisallowedLocationsProperty, value);
            }
        }

        private static void OnDisallowedLocationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((FolderTree)d).OnDisallowedLocationsChanged(e);
        }

        protected virtual void OnDisallowedLocationsChanged(DependencyPropertyChangedEventArgs e) {
            // When the list changes, the root drive nodes are rebuilt asynchronously so that newly
            // excluded drive letters disappear from the tree.
            if (e.NewValue != e.OldValue) {
                UpadteFolders();
            }
        }
        #endregion dependency property

        private void UpdatePanelModify() {
            // If either operation is allowed, the tree takes one grid row and the button panel
            // fills the second. Otherwise the panel is hidden and the tree spans both rows. Each
            // button is enabled separately from its own permission.
            if (NewFolderAllowed || DeleteFolderAllowed) {
                Grid.SetRowSpan(treeView, 1);
                btnDelDir.IsEnabled = DeleteFolderAllowed;
                btnNewDir.IsEnabled = NewFolderAllowed;
                panelModify.Visibility = Visibility.Visible;
            } else {
                panelModify.Visibility = Visibility.Hidden;
                Grid.SetRowSpan(treeView, 2);
            }
        }

        private void treeView_Loaded(object sender, RoutedEventArgs e) {
        }

        public string FolderSelected {
            get {
                // Returns an empty string, never null, when nothing is selected or the selection
                // is not a TreeItem.
                TreeItem item = treeView.SelectedItem as TreeItem;
                if (item != null) return item.FullPath;
                return "";
            }
        }

        private void SelectFolder(string folder) {
            // Skipping the walk when the path is already selected stops the selection feedback
            // loop from re-expanding the tree.
            if (folder != null && folder != FolderSelected) {
                try {
                    // The path is split into segments after trailing separators are trimmed. For
                    // example, "c:\Users\Me\" becomes ["c:", "Users", "Me"].
                    string[] subfolders = folder.TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
                    // The walk starts at the root drive nodes. After each match it descends into
                    // the children of the matched node.
                    IEnumerable<TreeViewItem> items = treeView.Items.Cast<TreeViewItem>();
                    TreeViewItem findedItem = null;
                    for (int n = 0; n < subfolders.Length; n++) {
                        // ищем каждую папку последовательно
                        if (n > 0)
                            findedItem = items.FirstOrDefault(p => p.Header.ToString().Replace(Path.DirectorySeparatorChar.ToString(), "") == subfolders[n]);
                        else
                            findedItem = items.FirstOrDefault(p => p.Tag.ToString().Replace(Path.DirectorySeparatorChar.ToString(), "") == subfolders[n].ToUpper());
                        // если нашли - то раскрываем
                        if (findedItem != null) {
                            // Expanding the node runs TreeViewItem_Expanded, which replaces the
                            // placeholder with real child nodes. That must happen before the next
                            // line reads Items, or the next segment would have nothing to match.
                            findedItem.IsExpanded = true;
                            findedItem.IsSelected = true;
                            findedItem.BringIntoView();
                            // When a segment is not found, items stays at the same level and the
                            // next segment is searched there. Any exception ends the walk with
                            // whatever has been selected so far.
                            items = findedItem.Items.Cast<TreeViewItem>();
                        }
                    }
                } catch (Exception) {
                }
            }
        }

        private void TreeView_Loaded(object sender, RoutedEventArgs e) {
            // The thread does nothing except marshal its whole body back to the UI thread with
            // Dispatcher.Invoke. The drive enumeration therefore still runs on the UI thread,
            // deferred until after Loaded returns.
            Thread t = new Thread(new ThreadStart(CreateDisksAndSelectFolderThread));
            t.IsBackground = true;
            t.Start();
        }

        private delegate void CreateDisksForSelectedFolderCallback();

        private void CreateDisksAndSelectFolderThread() {
            treeView.Dispatcher.Invoke(
                (Action)(() => {
                    // Existing roots are cleared first so that loading again does not duplicate
                    // the drive nodes. The stored CurrentFolder is then re-selected in the fresh
                    // tree.
                    treeView.Items.Clear();
                    foreach (TreeViewItem item in CreateDisksItems()) {
                        treeView.Items.Add(item);
                    }
                    SelectFolder(CurrentFolder);
                })
            );
        }

        private void TreeView_Update(object sender, EventArgs e) {
            RefreshContent();
        }

        private object CloneUsingXaml(object obj) {
            // Clones the object by serializing it to a XAML string and parsing that string back,
            // which produces a new, separate object tree.
            string s = XamlWriter.Save(obj);
            return XamlReader.Load(new XmlTextReader(new StringReader(s)));
        }

        private void TreeView_AddDirectoryItems(TreeViewItem oldItem, TreeViewItem newItem) {
            // Rebuilds newItem's children from disk. For each subfolder that has subfolders of its
            // own, the matching child of oldItem (matched by Tag path) decides the outcome. If it
            // was expanded, its subtree is rebuilt recursively; otherwise a null placeholder child
            // is added.
            string[] drives = Directory.GetDirectories(newItem.Tag as string);
            foreach (string drv in drives) {
                TreeViewItem item = new TreeFolderItem(drv);
                try {
                    if (!IsDirectoryEmpty(drv)) {
                        foreach (TreeViewItem it in oldItem.Items)
                            if ((it.Tag as string) == drv) {
                            if (it.IsExpanded)
                                    TreeView_AddDirectoryItems(it, item);
                            else
                                    item.Items.Add(null);
                                // Stops at the first old child whose path matches, so only one old
                                // node feeds each new node.
                                break;
                            }
                    }
                } catch {

                }
                item.Expanded += new RoutedEventHandler(TreeViewItem_Expanded);
                item.Collapsed += new RoutedEventHandler(TreeViewItem_Collapsed);
                newItem.Items.Add(item);
            }

            // Copies the old node's expansion and selection onto its replacement so that the
            // visible state survives the rebuild.
            newItem.IsExpanded = oldItem.IsExpanded;
            newItem.IsSelected = oldItem.IsSelected;
        }

        private TreeViewItem TreeView_CreateComputerItem() {
            TreeViewItem item = new TreeViewItem();
            // Builds an unfiltered root with one child per drive. Unlike CreateDisksItems, it
            // applies no DiskTypesAllowed or DisallowedLocations checks.
            item.Header = "Computer";
            item.IsExpanded = true;

            foreach (DriveInfo di in DriveInfo.GetDrives()) {
                TreeViewItem subitem = new TreeViewItem();

                if (di.IsReady) {
                    // Ready drives are labelled "Label (C:)". Drives that are not ready, such as
                    // an empty optical drive, show their DriveType instead, because their volume
                    // label cannot be read.
                    subitem.Header = String.Format("{0} ({1}:)", di.VolumeLabel, di.Name[0]);
                    if (!IsDirectoryEmpty(di.Name))
                        subitem.Items.Add(null);
                } else {
                    subitem.Header = String.Format("{0} ({1}:)", di.DriveType, di.Name[0]);
                }

                subitem.Tag = di.Name;
                subitem.Expanded += new RoutedEventHandler(TreeViewItem_Expanded);
                subitem.Collapsed += new RoutedEventHandler(TreeViewItem_Collapsed);
                item.Items.Add(subitem);
            }

            return item;
        }

        private List<TreeViewItem> CreateDisksItems() {
            // SystemDrive is read from the environment, for example "C:". It is matched against
            // each root path below to recognise the system disk.
            string sysDrive = Environment.GetEnvironmentVariable("SystemDrive");
            List<TreeViewItem> items = new List<TreeViewItem>();
            foreach (DriveInfo di in DriveInfo.GetDrives()) {
                bool skip = false;
                // The checks treat DiskTypesAllowed as a bit set. CD-ROM and removable drives need
                // their own flag, and every other drive type needs LocalHDD.
                if (di.DriveType == DriveType.CDRom) {
                    if ((DiskTypesAllowed & AllowedDiskType.CDROM) == 0) {
                        skip = true;
                    }
                } else
                if (di.DriveType == DriveType.Removable) {
                    if ((DiskTypesAllowed & AllowedDiskType.Removable) == 0) {
                        skip = true;
                    }
                } else {
                    if ((DiskTypesAllowed & AllowedDiskType.LocalHDD) == 0) {
                        skip = true;
                    }
                    // The system-drive flag overrides the LocalHDD result. For example, with only
                    // SystemDrive set, root "C:\" contains "C:", so skip goes from true back to
                    // false. With LocalHDD set but not SystemDrive, the system disk is skipped.
                    if (di.RootDirectory.FullName.Contains(sysDrive)) {
                        if ((DiskTypesAllowed & AllowedDiskType.SystemDrive) == 0) {
                            skip = true;
                        } else {
                            skip = false;
                        }
                    }
                }
                if (skip) continue;
                TreeItem item;
                if (di.DriveType == DriveType.CDRom)
                    item = new TreeCdRomItem();
                else
                    item = new TreeDiskItem();

                if (di.IsReady) {
                    bool notAllowed = false;
                    // Each entry is compared case-insensitively with the drive's bare letter, so
                    // "d" or "D" excludes D:\. The exclusion is checked only for ready drives.
                    if (DisallowedLocations != null) {
                        foreach (string disk in DisallowedLocations)
                            if (disk.ToLower() == di.Name[0].ToString().ToLower()) {
                                notAllowed = true;
                                break;
                            }
                    }
                    if (notAllowed) continue;
                    item.ItemName = String.Format("{0} ({1}:)", di.VolumeLabel, di.Name[0]);
                    item.FullPath = di.Name;

                    try {
                        // A placeholder child is added only when the root has subfolders, so the
                        // expander arrow appears only where expanding will show something. Errors
                        // from unreadable roots leave the node as a leaf.
                        if (!IsDirectoryEmpty(di.Name))
                            item.Items.Add(new TreeViewItemEmpty() { Tag = "empty" });
                    } catch {
                    }
                } else {
                    item.ItemName = String.Format("{0} ({1}:)", di.DriveType, di.Name[0]);
                }

                // Tag holds the root path. The expand and refresh code reads it back as the folder
                // to list.
                item.Tag = di.Name;
                item.Expanded += new RoutedEventHandler(TreeViewItem_Expanded);
                item.Collapsed += new RoutedEventHandler(TreeViewItem_Collapsed);

                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// The lock is static, so it is shared by every FolderTree instance. Monitor is re-entrant
        /// on the same thread, so TryEnter fails only while another thread holds it.
        /// </summary>
        private static object syncExpand = new object();
        private void TreeViewItem_Collapsed(object sender, RoutedEventArgs e) {
            if (Monitor.TryEnter(syncExpand)) {
                try {
                    // e.Source is used rather than sender because Expanded and Collapsed bubble. A
                    // parent's handler also sees its child's event, and e.Source points to the
                    // node that actually changed.
                    TreeViewItem item = e.Source as TreeViewItem;
                    if (item == null) return;

                    if (item.Items.Count > 0) {
                        // Children are collapsed before they are cleared, so their own Collapsed
                        // handling runs first.
                        foreach (TreeViewItem sub in item.Items)
                            if (sub.IsExpanded) sub.IsExpanded = false;

                        item.Items.Clear();
                        // Replacing the children with a single placeholder means the next
                        // expansion reloads the folder from disk, picking up any changes made
                        // meanwhile.
                        item.Items.Add(new TreeViewItemEmpty() { Tag = "empty" });
                    }
                } finally {
                    Monitor.Exit(syncExpand);
                }
            }
        }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e) {
            if (Monitor.TryEnter(syncExpand)) {
                try {
                    TreeViewItem item = e.Source as TreeViewItem;
                    if (item == null) return;

                    // A lone placeholder means the node's children have not been loaded yet. A
                    // null list from an unreadable folder adds nothing, and the check below then
                    // collapses the node.
                    if (item.Items.Count == 1 && item.Items[0] is TreeViewItemEmpty) {
                        item.Items.Clear();
                        List<string> subdirs = GetSubfolders((string)item.Tag);
                        List<TreeViewItem> list = CreateFolderItems(subdirs);
                        if (list != null) {
                            foreach (TreeViewItem subitem in list)
                                item.Items.Add(subitem);
                        }
                    } else if (item.Items.Count > 0) {
                        // Nodes that already hold real children are compared with the disk
                        // instead, so folders added or removed since the last expansion are picked
                        // up.
                        CheckAndUpdateSubfolders(item);
                    }

                    // A node with no children is forced closed, so an empty or unreadable folder
                    // does not stay open with nothing under it.
                    if (item.Items.Count == 0) {
                        item.IsExpanded = false;
                    }
                } finally {
                    Monitor.Exit(syncExpand);
                }
            }
        }
        private bool EqualsItems(IList itemSrc, IList itemDst) {
            // Compares two lists position by position using their ToString text. If either list is
            // null, the method reports them as equal. A difference in count reports them as
            // different.
            if (itemSrc != null && itemDst != null) {
                if (itemSrc.Count == itemDst.Count) {
                    for (int i = 0; i < itemDst.Count; i++) {
                        if (itemSrc[i].ToString() != itemDst[i].ToString()) return false;
                    }
                } else return false;
            }
            return true;
        }
        private void CheckAndUpdateSubfolders(TreeViewItem item) {
            if (item == null) return;
            List<string> subdirs = GetSubfolders((string)item.Tag);
            // A null list means the folder could not be read, so its children are dropped and the
            // node is closed.
            if (subdirs == null) {
                item.Items.Clear();
                item.IsExpanded = false;
            } else {
                bool needUpdate = false;
                // For example, a collapsed node holding only its placeholder while its folder has
                // 3 subfolders gives 3 against 1, so an update is needed.
                if (subdirs.Count != item.Items.Count) needUpdate = true;
                else {
                    // проверяем, что нет несовпадений и новой папки
                    for (int i = 0; i < subdirs.Count; i++) {
                        TreeFolderItem itemFolder = item.Items[i] as TreeFolderItem;
                        // Entries that are not TreeFolderItem, such as the placeholder, are passed
                        // over in the positional comparison.
                        if (itemFolder != null) {
                            if (itemFolder.DirectoryInfo.FullName != subdirs[i]) {
                                needUpdate = true;
                                break;
                            }
                        }
                    }
                }
                if (!needUpdate) return;

                // A closed node is not rebuilt here. It only gets a placeholder when it has no
                // children, so a later expansion loads it.
                if (!item.IsExpanded) {
                    if (item.Items.Count == 0)
                        item.Items.Add(new TreeViewItemEmpty());
                } else {
                    List<TreeViewItem> list = CreateFolderItems(subdirs);
                    // An open node has its children replaced only when the new list's text differs
                    // from what is shown.
                    if (!EqualsItems(item.Items, list)) {
                        item.Items.Clear();
                        foreach (TreeViewItem item2 in list) {
                            item.Items.Add(item2);
                        }
                    }
                }
            }
        }
        private List<string> GetSubfolders(string folder) {
            string[] subs;
            try {
                // Any exception while listing, such as access denied or a missing path, yields
                // null. Callers can therefore tell an unreadable folder apart from an empty one.
                subs = Directory.GetDirectories(folder);
            }
            catch {
                return null;
            }
            return new List<string>(subs);
        }
        private List<TreeViewItem> CreateFolderItems(List<string> dirs) {
            // A null input is passed straight through as null.
            if (dirs == null) return null;
            List<TreeViewItem> list = new List<TreeViewItem>();
            foreach (string dir in dirs) {
                TreeViewItem subitem = new TreeFolderItem(dir);

                try {
                    // Each child gets a placeholder only if it has subfolders of its own. If that
                    // check throws, the child is shown as a leaf.
                    if (!IsDirectoryEmpty(dir))
                        subitem.Items.Add(new TreeViewItemEmpty() { Tag = "empty" });
                } catch {
                }

                subitem.Expanded += new RoutedEventHandler(TreeViewItem_Expanded);
                subitem.Collapsed += new RoutedEventHandler(TreeViewItem_Collapsed);
                list.Add(subitem);
            }
            return list;
        }

        public static bool IsDirectoryEmpty(string path) {
            // Only subdirectories are counted, so a folder that holds files but no subfolders
            // reports true. The call throws for inaccessible paths, which is why callers wrap it.
            return !Directory.EnumerateDirectories(path).Any();
        }


        public void UpadteFolders() {
            // Queued with BeginInvoke, so the caller returns before the rebuild runs. The selected
            // path is captured first and restored after the roots are replaced. Errors are
            // swallowed.
            this.Dispatcher.BeginInvoke(
                    new Action(() => {
                        try {
                            string currentFolder = FolderSelected;
                            treeView.Items.Clear();
                            foreach (TreeViewItem item in CreateDisksItems()) {
                                treeView.Items.Add(item);
                            }
                            SelectFolder(currentFolder);
                        } catch (Exception) { }
                    })
            );
        }

        private void treeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            TreeViewItem item = treeView.SelectedItem as TreeViewItem;

            // Selecting a drive node re-checks its children against the disk, so the drive's
            // contents stay current.
            if (item is TreeDiskItem)
                CheckAndUpdateSubfolders(item);

            // Goes through the guarded setter, which pushes the selection out through
            // CurrentFolder. Clearing EditableItem then ends any pending edit and removes an
            // uncommitted new-folder node.
            CurrentFolder = FolderSelected;
            EditableItem = null;
        }

        private void btnNewDir_Click(object sender, RoutedEventArgs e) {
            NewDir();
        }

        private void btnDelDir_Click(object sender, RoutedEventArgs e) {
            DeleteCurrent();
        }

        private void NewDir() {
            TreeItem selItem = treeView.SelectedItem as TreeItem;
            if (selItem != null) {
                // The parent is expanded first so that its placeholder is replaced by real
                // children before the new node is added beside them.
                selItem.IsExpanded = true;
                EditableItem = null;

                // Picks the first free name by counting upward, for example "New folder 1", then
                // "New folder 2", until none exists under the parent.
                string newName = "New folder 1";
                while (Directory.Exists(Path.Combine(selItem.FullPath, newName)))
                    newName = IncrementNewFolderName(newName);

                TreeFolderItem newItem = new TreeFolderItem(Path.Combine(selItem.FullPath, newName));
                newItem.InEditMode = true;
                newItem.IsExpanded = true;
                newItem.IsSelected = true;
                newItem.BringIntoView();
                selItem.Items.Add(newItem);

                try {
                    // The folder is created on disk at once under the default name. A creation
                    // error is ignored, and the node stays in place.
                    DirectoryInfo di = new DirectoryInfo(newItem.FullPath);
                    if (!Directory.Exists(newItem.FullPath))
                        di.Create();
                } catch {

                }
                // With NewFolder cleared, the name typed by the user is committed through the
                // rename path of the edit handlers (a move of the folder that now exists), not the
                // create path.
                NewFolder = null;
                EditableItem = null;

                selItem.Items.SortDescriptions.Clear();
                // Re-sorting by Header puts the new node into alphabetical order among its
                // siblings.
                selItem.Items.SortDescriptions.Add(new SortDescription("Header", ListSortDirection.Ascending));
            }
        }


        private string IncrementNewFolderName(string oldFolderName) {
            int numberFolder = 1;
            // The text after the last space is parsed as a number and replaced by that number plus
            // one. For example, "New folder 1" becomes "New folder 2".
            int numberindex = oldFolderName.LastIndexOf(" ");
            string newName = "";
            if (numberindex >= 0) {
                string number = oldFolderName.Substring(numberindex + 1, oldFolderName.Length - numberindex - 1);
                int.TryParse(number, out numberFolder);
                newName = oldFolderName.Substring(0, numberindex) + " " +
                                      (numberFolder + 1).ToString();
            } else {
                newName = oldFolderName.Substring(0, oldFolderName.Length - 1) +
                                      (numberFolder + 1).ToString();
            }
            return newName;

        }
        private void EditableText_KeyDown(object sender, KeyEventArgs e) {
            if (sender is TextBox && ((TextBox)sender).Tag is TreeFolderItem) {
                TreeFolderItem item = ((TextBox)sender).Tag as TreeFolderItem;
                if (item == null) return;

                if (e.Key == Key.Return) {
                    try {
                        String newName = ((TextBox)sender).Text;

                        DirectoryInfo di = new DirectoryInfo(item.FullPath);
                        // The typed text is resolved against the parent of the item's current
                        // path. For example, typing "Reports" on "C:\Data\New folder 1" gives
                        // "C:\Data\Reports".
                        newName = Path.Combine(di.Parent.FullName, newName);

                        if (NewFolder != null) {
                            // In create mode an existing target leaves the text box in edit mode,
                            // so the user can choose another name.
                            if (Directory.Exists(newName))
                                return;

                            di = new DirectoryInfo(newName);
                            di.Create();
                            item.SetFolder(newName);
                            NewFolder = null;
                            EditableItem = null;
                        } else {
                            // In rename mode the folder is moved only if it still exists on disk
                            // and the target name is free. The node and CurrentFolder then follow
                            // the new path. If the target is taken, nothing changes, but editing
                            // still ends below.
                            if (!Directory.Exists(newName)) {
                                if (Directory.Exists(item.FullPath)) di.MoveTo(newName);

                                item.SetFolder(newName);
                                CurrentFolder = FolderSelected;

                                EditableItem = null;
                            }
                        }
                        item.InEditMode = false;
                    } catch (Exception) {

                    }
                } else if (e.Key == Key.Escape) {
                    item.InEditMode = false;
                }
            }
        }

        /// <summary>
        /// Losing focus commits the name in the same way as Enter. The one difference is that in
        /// create mode an existing target ends editing instead of keeping the box open.
        /// </summary>
        private void EditableText_LostFocus(object sender, RoutedEventArgs e) {
            if (sender is TextBox && ((TextBox)sender).Tag is TreeFolderItem) {
                TreeFolderItem item = ((TextBox)sender).Tag as TreeFolderItem;
                if (item == null) return;
                try {
                    String newName = ((TextBox)sender).Text;

                    DirectoryInfo di = new DirectoryInfo(item.FullPath);
                    newName = Path.Combine(di.Parent.FullName, newName);

                    if (NewFolder != null) {
                        if (Directory.Exists(newName)) {
                            item.InEditMode = false;
                            return;
                        }
                        di = new DirectoryInfo(newName);
                        di.Create();
                        item.SetFolder(newName);
                        NewFolder = null;
                        EditableItem = null;
                    } else {
                        if (!Directory.Exists(newName)) {
                            if (Directory.Exists(item.FullPath)) di.MoveTo(newName);

                            item.SetFolder(newName);
                            CurrentFolder = FolderSelected;

                            EditableItem = null;
                        }
                    }
                    item.InEditMode = false;
                } catch (Exception) {

                }
            }
        }

        private void DeleteCurrent() {
            // Only folder nodes qualify, so drive roots cannot be deleted from here.
            TreeFolderItem item = treeView.SelectedItem as TreeFolderItem;
            if (item != null) {
                try {
                    if (item.DirectoryInfo.Exists) {
                        Window window = Window.GetWindow(this);
                        // The confirmation is owned by the containing window. Answering No leaves
                        // both the folder and the node untouched.
                        if (MessageBox.Show(
                            window,
                            String.Format(Translation.text_DirectoryWillBeDeletedAsk, item.FullPath),
                            Translation.text_Deleting,
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Warning) == MessageBoxResult.Yes
                            ) {
                            // Deletion is recursive, removing all files and subfolders. A folder
                            // that is already gone from disk skips the prompt, and only its node
                            // is removed.
                            item.DirectoryInfo.Delete(true);
                        } else
                            return;
                    }

                    // The node is removed only when its parent is a TreeItem. Errors, such as a
                    // locked file, leave the node in the tree.
                    TreeItem parentItem = item.Parent as TreeItem;
                    if (parentItem != null)
                        parentItem.Items.Remove(item);
                } catch (Exception) {

                }
            }
        }

        #region items for edit

        private TreeFolderItem newFolder;
        /// <summary>
        /// Holds the node of a folder that is still being named in create mode. The edit handlers
        /// read it to choose between creating and renaming.
        /// </summary>
        public TreeFolderItem NewFolder {
            get { return newFolder; }
            set {
                newFolder = value;
            }
        }
        private TreeFolderItem editableItem;
        public TreeFolderItem EditableItem {
            get { return editableItem; }
            set {
                // Replacing the edited item first ends editing on the previous one. That previous
                // node is removed from the tree when its folder does not exist on disk or when it
                // is the pending new folder.
                TreeFolderItem oldItem = editableItem;
                if (oldItem != null) {
                    oldItem.InEditMode = false;
                    if (!Directory.Exists(oldItem.FullPath) || oldItem == NewFolder) {
                        TreeItem parentItem = oldItem.Parent as TreeItem;
                        if (parentItem != null)
                            parentItem.Items.Remove(oldItem);
                    }
                }


                // The new item is stored and put into edit mode only when creation or deletion is
                // allowed.
                if (NewFolderAllowed || DeleteFolderAllowed) {
                    editableItem = value;
                    if (value != null) value.InEditMode = true;
                }
            }
        }
        #endregion items for edit

        #region diskTypesAllowed
        /// <summary>
        /// A plain CLR property, read only by CreateDisksItems. Changing it has no effect until the
        /// roots are rebuilt through UpadteFolders or RefreshContent.
        /// </summary>
        private AllowedDiskType allowedDiskTypes = AllowedDiskType.Any;
        public AllowedDiskType DiskTypesAllowed {
            get { return allowedDiskTypes; }
            set { allowedDiskTypes = value; }
        }
        #endregion diskTypesAllowed

        private void ReadOnlyText_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // A single left click on the text of a node that is already selected starts a rename.
            // This is gated by DeleteFolderAllowed. Marking the event handled stops the click from
            // being processed further.
            if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 1 && DeleteFolderAllowed) {
                TextBlock block = sender as TextBlock;
                if (block.Tag != null)
                    if (block.Tag as TreeFolderItem == treeView.SelectedItem) {
                        EditableItem = (TreeFolderItem)treeView.SelectedItem;
                        e.Handled = true;
                    }
            }
        }


        private void EditableText_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
            TextBox item = sender as TextBox;
            if (item != null) {
                // When the edit box becomes visible it takes focus and selects its whole text, so
                // typing replaces the name. When it is hidden, clearing EditableItem tears down
                // the edit state.
                if (item.Visibility == Visibility.Visible) {
                    item.Focus();
                    item.SelectAll();
                } else {
                    EditableItem = null;
                }
            }
        }

        private void menuCreate_Click(object sender, RoutedEventArgs e) {
            NewDir();
        }

        private void menuDelete_Click(object sender, RoutedEventArgs e) {
            DeleteCurrent();
        }

        private void treeView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        }

        private void treeView_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
            try {
                TreeItem item = treeView.SelectedItem as TreeItem;
                // The menu is suppressed unless the pointer is over the selected node and
                // CurrentFolder names a folder that exists. Each entry is then enabled from its
                // own permission, and any error disables both entries.
                if (item == null || !item.IsMouseOver) {
                    e.Handled = true;
                    return;
                }
                if (String.IsNullOrEmpty(CurrentFolder) || !Directory.Exists(CurrentFolder)) {
                    e.Handled = true;
                } else {
                    menuCreate.IsEnabled = NewFolderAllowed;
                    menuDelete.IsEnabled = DeleteFolderAllowed;
                }
            } catch (Exception) {
                menuCreate.IsEnabled = false;
                menuDelete.IsEnabled = false;
            }
        }

        public void RefreshContent() {
            // Refreshes the button panel immediately. The drive rebuild is then marshalled back to
            // the UI thread through the same pattern that TreeView_Loaded uses.
            UpdatePanelModify();
            Thread t = new Thread(new ThreadStart(RefreshDisksAndSelectFolderThread));
            t.IsBackground = true;
            t.Start();
        }
        private void RefreshDisksAndSelectFolderThread() {
            treeView.Dispatcher.Invoke(
                (Action)(() => {
                    // получаем путь до текущей папки
                    string currentFolder = FolderSelected;
                    List<TreeViewItem> list = CreateDisksItems();
                    // Roots are rebuilt only when the drive count changes. For example, plugging
                    // in a removable disk takes 2 nodes to 3, so the tree is rebuilt and the
                    // previous folder re-selected. Otherwise the existing nodes and their
                    // expansion are left untouched.
                    if (list.Count != treeView.Items.Count) {
                        treeView.Items.Clear();
                        foreach (TreeViewItem item in list) {
                            treeView.Items.Add(item);
                        }
                        SelectFolder(currentFolder);


                    }
                })
            );
        }
    }

}
