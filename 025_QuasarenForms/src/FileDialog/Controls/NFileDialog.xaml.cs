using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Quasaren.Forms.FileDialog.Controls
{
    /// <summary>
    /// File browser of the open and save dialogs: the folder tree, the files of the current folder
    /// that match the chosen filter, and the file name box. FileChanged is raised when the name
    /// changes, FileSelected on a double click or Enter.
    /// </summary>
    public partial class NFileDialog : UserControl
    {
        private readonly List<string[]> filterPatterns = new List<string[]>();
        private string filter = "";

        public event EventHandler FileChanged;
        public event EventHandler FileSelected;

        public NFileDialog()
        {
            InitializeComponent();
            DependencyPropertyDescriptor.FromProperty(FolderTree.CurrentFolderProperty, typeof(FolderTree))
                .AddValueChanged(folderTree, (s, e) => RefreshFiles());
        }

        public string CurrentFolder
        {
            get { return folderTree.CurrentFolder; }
            set { folderTree.CurrentFolder = value; }
        }

        public string InitialDirectory
        {
            get { return CurrentFolder; }
            set { CurrentFolder = value; }
        }

        public bool NewFolderAllowed
        {
            get { return folderTree.NewFolderAllowed; }
            set { folderTree.NewFolderAllowed = value; }
        }

        public bool DeleteFolderAllowed
        {
            get { return folderTree.DeleteFolderAllowed; }
            set { folderTree.DeleteFolderAllowed = value; }
        }

        public AllowedDiskType DiskTypesAllowed
        {
            get { return folderTree.DiskTypesAllowed; }
            set { folderTree.DiskTypesAllowed = value; }
        }

        public string DefaultExt { get; set; } = "";

        public bool Multiselect
        {
            get { return listFiles.SelectionMode != SelectionMode.Single; }
            set { listFiles.SelectionMode = value ? SelectionMode.Extended : SelectionMode.Single; }
        }

        /// <summary>
        /// Pairs of description and patterns, as in "Images|*.jpg;*.png|All files|*.*"; each pair
        /// is one choice of the filter box. Setting it selects the first choice.
        /// </summary>
        public string Filter
        {
            get { return filter; }
            set
            {
                filter = value ?? "";
                filterPatterns.Clear();
                comboFilter.Items.Clear();
                string[] parts = filter.Split('|');
                for (int i = 0; i + 1 < parts.Length; i += 2)
                {
                    comboFilter.Items.Add(parts[i]);
                    filterPatterns.Add(parts[i + 1].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                }
                FilterIndex = 1;
            }
        }

        /// <summary>
        /// One-based index of the chosen filter; 0 when there is no filter.
        /// </summary>
        public int FilterIndex
        {
            get { return comboFilter.SelectedIndex + 1; }
            set { comboFilter.SelectedIndex = value >= 1 && value <= comboFilter.Items.Count ? value - 1 : comboFilter.Items.Count > 0 ? 0 : -1; }
        }

        /// <summary>
        /// Full path of the file: the typed name in the current folder, or a full path as typed.
        /// Setting a full path opens its folder and shows its name.
        /// </summary>
        public string FileName
        {
            get { return ToFullPath(textFileName.Text); }
            set
            {
                string path = value ?? "";
                string folder = Path.IsPathRooted(path) ? Path.GetDirectoryName(path) : null;
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    CurrentFolder = folder;
                    path = Path.GetFileName(path);
                }
                textFileName.Text = path;
            }
        }

        public string[] FileNames
        {
            get
            {
                if (Multiselect && listFiles.SelectedItems.Count > 0)
                    return listFiles.SelectedItems.Cast<string>().Select(ToFullPath).ToArray();
                string name = FileName;
                return name == "" ? new string[0] : new[] { name };
            }
        }

        /// <summary>
        /// Reads the drives, the folders and the file list again.
        /// </summary>
        public void RefreshContent()
        {
            folderTree.RefreshContent();
            RefreshFiles();
        }

        private string ToFullPath(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return "";
            if (Path.IsPathRooted(name) || string.IsNullOrEmpty(CurrentFolder))
                return name;
            return Path.Combine(CurrentFolder, name);
        }

        private void RefreshFiles()
        {
            listFiles.Items.Clear();
            string folder = CurrentFolder;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            string[] patterns = FilterIndex > 0 ? filterPatterns[FilterIndex - 1] : new[] { "*" };
            try
            {
                foreach (string file in patterns.SelectMany(p => Directory.GetFiles(folder, p.Trim())).Distinct().OrderBy(f => f))
                    listFiles.Items.Add(Path.GetFileName(file));
            }
            catch (Exception)
            {
                // An unreadable folder lists no files.
            }
        }

        private void listFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listFiles.SelectedItem != null)
                textFileName.Text = (string)listFiles.SelectedItem;
        }

        private void listFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (listFiles.SelectedItem != null)
                FileSelected?.Invoke(this, EventArgs.Empty);
        }

        private void textFileName_TextChanged(object sender, TextChangedEventArgs e)
        {
            FileChanged?.Invoke(this, EventArgs.Empty);
        }

        private void textFileName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                FileSelected?.Invoke(this, EventArgs.Empty);
        }

        private void comboFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshFiles();
        }
    }
}
